/*
 * Holds an uploaded file's name, URL and id as a mutable value with value equality. Two instances
 * are equal when all three strings match by ordinal, case-sensitive comparison. The == and !=
 * operators go through the static object.Equals, so two nulls compare equal. Clone copies the
 * three string references into a new instance.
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
            // Mixes the fields by multiplying by 397 and XORing, with null counting as 0.
            // Unchecked lets the multiplication wrap on overflow. Because the properties are
            // settable, changing one after the object is stored as a set member or dictionary key
            // changes its hash.
            var hashCode = (UploadedFileName != null ? UploadedFileName.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (Url != null ? Url.GetHashCode() : 0);
            hashCode = (hashCode*397) ^ (Id != null ? Id.GetHashCode() : 0);
            return hashCode;
        }
    }

    public bool Equals(UploadedFile other)
    {
        if (ReferenceEquals(null, other)) return false;
        if (ReferenceEquals(this, other)) return true;
        return string.Equals(UploadedFileName, other.UploadedFileName) && string.Equals(Url, other.Url) && string.Equals(Id, other.Id);
    }

    public override bool Equals(object? obj)
    {
        // Only another UploadedFile can match. Since the class is sealed, no derived type can
        // reach this check.
        return ReferenceEquals(this, obj) || obj is UploadedFile other && Equals(other);
    }

    public UploadedFile Clone()
    {
        return new UploadedFile
        {
            Id = Id,
            Url = Url,
            UploadedFileName = UploadedFileName
        };
    }
}
