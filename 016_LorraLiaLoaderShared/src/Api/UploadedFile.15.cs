using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Equal only when name, Url and Id all match by ordinal string comparison; null properties
    /// compare equal to null.
    /// </summary>
    public sealed class UploadedFile : IEquatable<UploadedFile>
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }


        /// <summary>
        /// The printed label differs from the class name, so log searches should use that label.
        /// </summary>
        public override string ToString() => $"HttpUploadFileResult(Id={Id}, UploadedFileName={UploadedFileName}, Url={Url})";
        public static bool operator !=(UploadedFile left, UploadedFile right) => !(left == right);
        public static bool operator ==(UploadedFile left, UploadedFile right) => Equals(left, right);

        /// <summary>
        /// Mutating any property changes the hash, so avoid changing instances held as dictionary
        /// keys or set members.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = UploadedFileName?.GetHashCode() ?? 0;
                result = (result * 397) ^ (Url?.GetHashCode() ?? 0);
                // Each step multiplies the running hash by 397 and wraps on overflow, so field
                // order matters; keep it matching Equals' fields.
                result = (result * 397) ^ (Id?.GetHashCode() ?? 0);
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            switch (obj)
            {
                case null:
                    return false;
                case UploadedFile _:
                    return Equals((UploadedFile) obj);
                default:
                    return false;
            }
        }

        public bool Equals(UploadedFile other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return UploadedFileName == other.UploadedFileName && Url == other.Url && Id == other.Id;
        }
    }
}
