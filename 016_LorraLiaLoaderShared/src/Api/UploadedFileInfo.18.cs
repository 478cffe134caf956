using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// All three fields take part in equality; the same Id with a different Url or name counts as a
    /// different file.
    /// </summary>
    public sealed class UploadedFileInfo
        : IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }

        public override string ToString()
        {
            return $"{nameof(UploadedFileName)}: {UploadedFileName}, {nameof(Url)}: {Url}, {nameof(Id)}: {Id}";
        }

        /// <summary>
        /// Null-safe through object.Equals, which returns true when both sides are null before
        /// calling the typed Equals.
        /// </summary>
        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            return Equals(left, right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UploadedFileInfo);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = UploadedFileName?.GetHashCode() ?? 0;
                hash = (hash * 397) ^ (Url?.GetHashCode() ?? 0);
                hash = (hash * 397) ^ (Id?.GetHashCode() ?? 0);
                return hash;
            }
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison, so URLs differing only by letter case are unequal.
        /// </summary>
        public bool Equals(UploadedFileInfo other)
        {
            return !ReferenceEquals(other, null) &&
                   string.Equals(this.UploadedFileName, other.UploadedFileName) && 
                   string.Equals(this.Url, other.Url) && 
                   string.Equals(this.Id, other.Id);
        }

        /// <summary>
        /// Returns a new instance whose property changes leave this one untouched.
        /// </summary>
        public UploadedFileInfo Clone()
        {
            return new UploadedFileInfo
            {
                UploadedFileName = UploadedFileName,
                Url = Url,
                Id = Id
            };
        }
    }
}
