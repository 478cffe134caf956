/*
 * Holds a file's name, URL and id with value equality over all three, so instances holding the
 * same strings compare and hash alike.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFile : IEquatable<UploadedFile>
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }

        public override string ToString()
        {
            return $"File {Id}, URL - {Url}";
        }

        public static bool operator!=(UploadedFile left, UploadedFile right)
        {
            return !(left == right);
        }

        public static bool operator==(UploadedFile left, UploadedFile right)
        {
            // object.Equals is true for the same reference or two nulls, false if only one is
            // null, and otherwise calls the virtual Equals below.
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null properties contribute 0, so three nulls hash to 0.
                var hashCode = UploadedFileName != null ? UploadedFileName.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (Url != null ? Url.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Id != null ? Id.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UploadedFile);
        }

        public bool Equals(UploadedFile obj)
        {
            if (obj is null)
            {
                return false;
            }

            // Comparison is ordinal and case-sensitive.
            return UploadedFileName == obj.UploadedFileName && Url == obj.Url && Id == obj.Id;
        }

        public UploadedFile Clone()
        {
            // The copy equals this object until either one's properties change.
            return new UploadedFile(){UploadedFileName = UploadedFileName, Url = Url, Id = Id};
        }
    }
}
