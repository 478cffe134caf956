using System;

namespace LorraLia.Loader.Shared.Api;

/// <summary>
/// Value-equal record: equal only when UploadedFileName, Url and Id all match ordinally; two
/// uploads sharing an Id but differing in Url are unequal.
/// </summary>
public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
{
    public string UploadedFileName { get; set; }

    public string Url { get; set; }

    public string Id { get; set; }
    
    public override string ToString()
    {
        return $"UploadedFileInfo {{ UploadedFileName = {UploadedFileName}, Url = {Url}, Id = {Id} }}";
    }

    /// <summary>Returns true if left and right are unequal.</summary>
    public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
    {
        return !(left == right);
    }

    /// <summary>Returns true if left and right are equal.</summary>
    public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
    {
        // Two nulls are equal; a null left with a non-null right is unequal, and a null left is
        // never dereferenced.
        return ReferenceEquals(left, right) || (left is not null && left.Equals(right));
    }

    public override int GetHashCode()
    {
        // Properties are settable, so mutating one after the object is used as a hash key loses it
        // there.
        return HashCode.Combine(UploadedFileName, Url, Id);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as UploadedFileInfo);
    }

    public bool Equals(UploadedFileInfo other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return string.Equals(UploadedFileName, other.UploadedFileName, StringComparison.Ordinal) &&
               string.Equals(Url, other.Url, StringComparison.Ordinal) &&
               string.Equals(Id, other.Id, StringComparison.Ordinal);
    }
}
