/*
 * Describes an uploaded file by three settable strings, a file name, a URL and an id, and compares
 * instances by all three values. Equals, GetHashCode and the == and != operators share that field
 * set, ToString prints each field quoted, and Clone returns a new instance holding the same three
 * values.
 */
using System;
using Google.Protobuf.WellKnownTypes;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }

        public override string ToString()
        {
            var uploadedFileNameText = $"UploadedFileName = '{this.UploadedFileName}'";
            var urlText = $"Url = '{this.Url}'";
            var idText = $"Id = '{this.Id}'";
                
            return $"{uploadedFileNameText}, {urlText}, {idText}";
        }

        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
        {
            return !(left == right);
        }

        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            // A null left gives true only when right is null too; a non-null left defers to
            // Equals, which rejects a null right.
            return left?.Equals(right) ?? ReferenceEquals(right, null);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Fields fold in order as hash * 397 ^ next, nulls counting 0 and overflow
                // wrapping: hashes a, b, c give ((a * 397) ^ b) * 397 ^ c.
                var hash = this.UploadedFileName == null ? default(int) : this.UploadedFileName.GetHashCode();
                hash = (hash * 397) ^ (this.Url == null ? default(int) : this.Url.GetHashCode());
                hash = (hash * 397) ^ (this.Id == null ? default(int) : this.Id.GetHashCode());
                return hash;
            }
        }

        public override bool Equals(object other)
        {
            return this.Equals(other as UploadedFileInfo);
        }

        public bool Equals(UploadedFileInfo other)
        {
            // && binds tighter than ||, so this is true for the same reference, or a non-null
            // other whose three strings all match by value.
            return ReferenceEquals(this, other) 
                    || !ReferenceEquals(other, null)
                    && this.UploadedFileName == other.UploadedFileName
                    && this.Url == other.Url
                    && this.Id == other.Id;
        }

        public UploadedFileInfo Clone()
        {
            return new UploadedFileInfo
            {
                UploadedFileName = this.UploadedFileName,
                Url = this.Url,
                Id = this.Id,
            };
        }
    }
}
