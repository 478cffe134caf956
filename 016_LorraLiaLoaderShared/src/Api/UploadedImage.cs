/*
 * Represents an uploaded image with value equality, where Equals and GetHashCode use only the file
 * name and URL, so two instances that differ only in Id compare equal.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedImage : IEquatable<UploadedImage>
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }


        public override string ToString()
        {
            return $"Path: {UploadedFileName}, Url: {Url}";
        }

        public static bool operator !=(UploadedImage left, UploadedImage right)
        {
            // Object.Equals returns true when both sides are null, false when only one is, and
            // otherwise calls the Equals override.
            return !Equals(left, right);
        }

        public static bool operator ==(UploadedImage left, UploadedImage right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = UploadedFileName?.GetHashCode() ?? 0;
                // Null fields count as 0, and unchecked lets the multiply by 397 wrap on overflow
                // instead of throwing.
                hashCode = (hashCode * 397) ^ (Url?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is UploadedImage other && Equals(other);
        }

        public bool Equals(UploadedImage other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            // The comparison is ordinal and case-sensitive, and two null values count as equal.
            return string.Equals(UploadedFileName, other.UploadedFileName) && string.Equals(Url, other.Url);
        }
    }

}
