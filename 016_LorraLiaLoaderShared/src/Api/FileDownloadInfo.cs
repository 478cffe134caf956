/*
 * Holds an uploaded file's name, URL and id, with value equality on name and URL only, so copies
 * made by Clone, which get a fresh id, still compare equal to their source.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class FileDownloadInfo : IEquatable<FileDownloadInfo>
    {
        public string UploadedFileName { get; set; }
        
        public string Url { get; set; }

        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(UploadedFileName)}: {UploadedFileName}, {nameof(Url)}: {Url}";
        }

        public static bool operator !=(FileDownloadInfo left, FileDownloadInfo right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Static object.Equals makes two nulls equal and one null unequal before reaching the
        /// virtual Equals, so neither operator throws on null.
        /// </summary>
        public static bool operator ==(FileDownloadInfo left, FileDownloadInfo right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Id is left out of the hash as it is out of Equals, keeping equal instances on
                // equal hashes; unchecked lets the multiply wrap on overflow.
                var hashCode = UploadedFileName?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (Url?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is FileDownloadInfo other && Equals(other);
        }

        public bool Equals(FileDownloadInfo other)
        {
            // Both string comparisons are ordinal and case-sensitive.
            return !ReferenceEquals(null, other) && string.Equals(UploadedFileName, other.UploadedFileName) && string.Equals(Url, other.Url);
        }
        
        public FileDownloadInfo Clone()
        {
            return new FileDownloadInfo
            {
                Id = Guid.NewGuid().ToString(),
                UploadedFileName = UploadedFileName,
                Url = Url,
            };
        }
    }
}
