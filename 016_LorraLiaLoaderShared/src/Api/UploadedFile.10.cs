/*
 * Holds an uploaded file's name, URL and id as a mutable value with equality, hashing and text
 * form built from those three strings. The == and != operators go through object.Equals, which
 * settles null operands and then reaches the typed Equals.
 */
using System;

namespace LorraLia.Loader.Shared.Api;

public sealed class UploadedFile : IEquatable<UploadedFile>
{
    public string UploadedFileName { get; set; }
    
    public string Url { get; set; }
    
    public string Id { get; set; }

    public override string ToString()
    {
        return $"{nameof(UploadedFileName)}: {UploadedFileName}, {nameof(Url)}: {Url}, {nameof(Id)}: {Id}";
    }

    public static bool operator !=(UploadedFile left, UploadedFile right)
    {
        return !Equals(left, right);
    }

    public static bool operator ==(UploadedFile left, UploadedFile right)
    {
        return Equals(left, right);
    }

    public override int GetHashCode()
    {
        unchecked
        {
            // A null property adds 0. Each step multiplies by 397 and XORs in the next hash, and
            // unchecked lets the product wrap instead of throwing.
            var hashCode = UploadedFileName != null ? UploadedFileName.GetHashCode() : 0;
            hashCode = (hashCode * 397) ^ (Url != null ? Url.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (Id != null ? Id.GetHashCode() : 0);
            return hashCode;
        }
    }
    
    public override bool Equals(object? other)
    {
        return ReferenceEquals(this, other) || other is UploadedFile file && Equals(file);
    }

    public bool Equals(UploadedFile? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // String == is ordinal and case-sensitive, and two nulls count as equal.
        return UploadedFileName == other.UploadedFileName && Url == other.Url && Id == other.Id;
    }

    /// <summary>
    /// Returns a separate instance that is Equal to this one but not the same reference, so setting
    /// a property on either leaves the other unchanged.
    /// </summary>
    public UploadedFile Duplicate()
    {
        return new()
        {
            Id = Id,
            Url = Url,
            UploadedFileName = UploadedFileName
        };
    }
}
