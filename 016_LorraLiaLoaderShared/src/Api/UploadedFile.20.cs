/*
 * Holds an uploaded file's name, URL and id and gives it value equality: two instances are equal
 * when all three strings match, and the hash mixes the same three fields so equal instances hash
 * alike.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFile : IEquatable<UploadedFile>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }

        #region Equality

        public override string ToString()
        {
            return $@"{nameof(UploadedFileName)}: {UploadedFileName}, {nameof(Url)}: {Url}, {nameof(Id)}: {Id}";
        }


        public static bool operator !=(UploadedFile left, UploadedFile right)
        {
            // The static object.Equals returns true for two nulls and false when only one is null,
            // before reaching the overridden Equals.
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
                var hashCode = UploadedFileName != null ? UploadedFileName.GetHashCode() : 0;
                // A null field contributes 0; because the properties are settable, changing one
                // alters the hash of an instance already stored in a hash set or dictionary.
                hashCode = (hashCode * 397) ^ (Url != null ? Url.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Id != null ? Id.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is UploadedFile other && Equals(other);
        }

        public bool Equals(UploadedFile other)
        {
            // Strings compare ordinally, so two null names count as equal.
            return !ReferenceEquals(other, null) && UploadedFileName == other.UploadedFileName && Url == other.Url && Id == other.Id;
        }

        #endregion
    }
}
