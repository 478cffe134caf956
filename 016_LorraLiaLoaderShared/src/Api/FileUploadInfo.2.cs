/*
 * Describes an uploaded file by name, URL and id, with value equality: instances are equal when
 * all three strings match ordinally, and the hash combines the same three values.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class FileUploadInfo : IEquatable<FileUploadInfo>
    {
        public string UploadedFileName { get; set; }
        public string Url { get; set; }
        public string Id { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} [Id: {2}, UploadedFileName: {3}]", nameof(FileUploadInfo), Url, Id, UploadedFileName);
        }

        public static bool operator !=(FileUploadInfo left, FileUploadInfo right)
        {
            return !(left == right);
        }

        /// <summary>
        /// A null on either side falls back to reference comparison, so two nulls are equal and
        /// null never equals an instance; otherwise the field-wise Equals decides.
        /// </summary>
        public static bool operator ==(FileUploadInfo left, FileUploadInfo right)
        {
            if (left is null || right is null)
            {
                return object.ReferenceEquals(left, right);
            }

            return object.ReferenceEquals(left, right) || left.Equals(right);
        }

        /// <summary>
        /// Setters are public and feed the hash, so an instance held as a dictionary key or set
        /// member must not be changed.
        /// </summary>
        public override int GetHashCode()
        {
            return HashCode.Combine(UploadedFileName, Url, Id);
        }

        public override bool Equals(object obj)
        {
            return object.ReferenceEquals(obj, this) || obj is FileUploadInfo other && this.Equals(other);
        }

        public bool Equals(FileUploadInfo other)
        {
            if (other is null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(UploadedFileName, other.UploadedFileName) && string.Equals(Url, other.Url) && string.Equals(Id, other.Id);
        }

        /// <summary>
        /// All fields are strings, so this shallow copy shares no mutable state.
        /// </summary>
        public FileUploadInfo Clone()
        {
            return (FileUploadInfo)MemberwiseClone();
        }
    }
}
