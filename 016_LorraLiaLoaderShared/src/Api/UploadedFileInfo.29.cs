/*
 * Holds an uploaded file's name, URL and id as a value, where equality, hashing and cloning all
 * use exactly these three strings.
 */
using System;

namespace LorraLia.Loader.Shared.Api {
    public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo> {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }

        public override string ToString()
        {
            return $"UploadedFileName: {UploadedFileName}, Url: {Url}, Id: {Id}";
        }

        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            // The two-argument Equals here is object.Equals: it returns true for two nulls, false
            // if only one is null, and otherwise calls the override below.
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Hashes the same three fields Equals compares; they are settable, so changing one
            // while the object sits in a hash-based collection can make it unfindable there.
            return HashCode.Combine(UploadedFileName, Url, Id);
        }

        public override bool Equals(object other)
        {
            if (Equals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return other.GetType() == GetType() && Equals((UploadedFileInfo) other);
        }

        public bool Equals(UploadedFileInfo other)
        {
            if (Equals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // string.Equals compares ordinally and treats two null fields as equal.
            return string.Equals(UploadedFileName, other.UploadedFileName)
                && string.Equals(Url, other.Url)
                && string.Equals(Id, other.Id);
        }

        public UploadedFileInfo Clone()
        {
            // Strings are immutable, so sharing them keeps the copy independent of the source.
            return new UploadedFileInfo {
                UploadedFileName = UploadedFileName, Url = Url, Id = Id
            };
        }
    }
}
