/*
 * Holds the name, URL and id of an uploaded file as a mutable value whose equality, hash and text
 * form all come from those three strings. Equality compares each field as an ordinal string, and
 * Duplicate returns a new instance that compares equal to its source.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFile : IEquatable<UploadedFile>
    {
        public global::System.String UploadedFileName { get; set; }
        public global::System.String Url { get; set; }
        public global::System.String Id { get; set; }

        public override global::System.String ToString()
        {
            return $"{{ \"uploadedFileName\": \"{UploadedFileName}\", \"url\": \"{Url}\", \"id\": \"{Id}\" }}";
        }

        public static bool operator !=(UploadedFile left, UploadedFile right) => !Equals(left, right);

        /// <summary>
        /// Goes through object.Equals(a, b): two nulls are equal, one null is not, and otherwise
        /// the typed Equals below runs.
        /// </summary>
        public static bool operator ==(UploadedFile left, UploadedFile right) => Equals(left, right);

        public override Int32 GetHashCode()
        {
            // Starts at 1 and XORs in each non-empty field's hash, so an instance whose fields are
            // all null or empty hashes to 1.
            var hash = 1;
            if (!string.IsNullOrEmpty(UploadedFileName)) hash ^= UploadedFileName.GetHashCode();
            if (!string.IsNullOrEmpty(Url)) hash ^= Url.GetHashCode();
            if (!string.IsNullOrEmpty(Id)) hash ^= Id.GetHashCode();
            return hash;
        }

        public override Boolean Equals(Object other) => Equals(other as UploadedFile);

        public bool Equals(UploadedFile other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (UploadedFileName != other.UploadedFileName) return false;
            if (Url != other.Url) return false;
            if (Id != other.Id) return false;

            return true;
        }

        public UploadedFile Duplicate()
        {
            return new UploadedFile()
            {
                UploadedFileName = UploadedFileName,
                Url = Url,
                Id = Id
            };
        }
    }
}
