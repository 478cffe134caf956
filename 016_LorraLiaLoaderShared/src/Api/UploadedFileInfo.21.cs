/*
 * Holds an uploaded file's name, URL and id, and gives it value-style equality: two instances are
 * equal when all three strings match, and the hash combines the same three fields.
 */
using System;
using System.Text;
using RestEase;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
    {
        /// <summary>
        /// Set to null! only to satisfy the nullable check; it stays null until a caller assigns
        /// it.
        /// </summary>
        public string UploadedFileName { get; set; } = null!;

        public string Url { get; set; } = null!;

        public string Id { get; set; } = null!;

        public override string ToString()
        {
            var builder = new StringBuilder();
            // For example, name a.txt, URL u and id 7 give "UploadedFileInfo { UploadedFileName:
            // a.txt, Url: u, Id: 7 }"; a null property appends nothing.
            builder.Append("UploadedFileInfo { ");
            builder.Append("UploadedFileName: ");
            builder.Append(this.UploadedFileName);
            builder.Append(", Url: ");
            builder.Append(this.Url);
            builder.Append(", Id: ");
            builder.Append(this.Id);
            builder.Append(" }");
            return builder.ToString();
        }

        /// <summary>
        /// Static object.Equals treats two nulls as equal and a single null as unequal before it
        /// reaches the typed Equals.
        /// </summary>
        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right) => !Equals(left, right);
        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right) => Equals(left, right);

        /// <summary>
        /// Changing a property while the object sits in a hash set or dictionary changes this hash,
        /// and the entry can no longer be found.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(this.UploadedFileName, this.Url, this.Id);

        public override bool Equals(object? obj) => obj is UploadedFileInfo other && this.Equals(other);

        public bool Equals(UploadedFileInfo? other)
        {
            return
                !(other is null)
                && object.Equals(this.UploadedFileName, other.UploadedFileName)
                && object.Equals(this.Url, other.Url)
                && object.Equals(this.Id, other.Id);
        }

        /// <summary>
        /// A new instance with the same three strings, so it compares equal to the source.
        /// </summary>
        public UploadedFileInfo Clone()
        {
            return new UploadedFileInfo()
            {
                Id = this.Id,
                UploadedFileName = this.UploadedFileName,
                Url = this.Url,
            };
        }
    }
}
