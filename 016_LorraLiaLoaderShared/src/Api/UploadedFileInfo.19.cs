/*
 * Holds an uploaded file's name, URL and id as mutable strings, with value semantics over those
 * three values. Equality compares them as ordinal strings, and the hash code and text form are
 * built by reflecting over the public properties. Because the properties can be changed, mutating
 * an instance held in a hashed collection alters its hash.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using RestEase;

namespace LorraLia.Loader.Shared.Api;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
{
    [SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
    [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    [SuppressMessage("ReSharper", "ArrangeObjectCreationWhenTypeEvident")]
    public UploadedFileInfo Clone()
    {
        // Copies the three string references into a new instance, so the clone is equal to the
        // original but not the same reference.
        return new()
        {
            UploadedFileName = UploadedFileName,
            Url = Url,
            Id = Id
        };
    }

    public string UploadedFileName { get; set; }
    public string Url { get; set; }
    public string Id { get; set; }

    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    public override string ToString()
    {
        var sb = new StringBuilder();
        // Appends each property value followed by a tab, so the result always ends with a tab, and
        // a null value contributes only its tab.
        foreach (var property in typeof(UploadedFileInfo).GetProperties())
        {
            sb.Append(property.GetValue(this));
            sb.Append("\t");
        }

        return sb.ToString();
    }

    public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
    {
        // Static object.Equals handles null on either side before calling the virtual Equals.
        return !Equals(left, right);
    }

    public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
    {
        return Equals(left, right);
    }

    [SuppressMessage("ReSharper", "BaseObjectGetHashCodeCallInGetHashCode")]
    [SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
    public override int GetHashCode()
    {
        var props = typeof(UploadedFileInfo).GetProperties();
        // Hashes are XORed with null counted as 0, then multiplied; equal Url and Id values cancel
        // each other, leaving only the name's hash times 21371.
        return (props.Any() ? props.Select(x => x.GetValue(this)).Select(x => x != null ? x.GetHashCode() : 0).Aggregate((x, y) => x ^ y) : 1) * 21371;
    }
    [SuppressMessage("ReSharper", "SwapViaDeconstruction")]
    public override bool Equals(object obj)
    {
        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // A non-matching type yields null here, and the typed overload then returns false.
        return Equals(obj as UploadedFileInfo);
    }

    public bool Equals(UploadedFileInfo other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (other is null)
        {
            return false;
        }

        // Equality compares each property value with ordinal string comparison.
        return GetType() == other.GetType() && string.Equals(UploadedFileName, other.UploadedFileName, StringComparison.Ordinal) && string.Equals(Url, other.Url, StringComparison.Ordinal) && string.Equals(Id, other.Id, StringComparison.Ordinal);
    }
}
