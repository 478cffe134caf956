using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Value object: two instances are equal when all three strings match, compared ordinally and
    /// case-sensitively. Properties are mutable, so changing one while the instance sits in a hash
    /// set or dictionary key loses it.
    /// </summary>
    public sealed class FileUploadInfo : IEquatable<FileUploadInfo>
    {
        public string UploadedFileName { get; set; }
        
        public string Url { get; set; }
        
        public string Id { get; set; }
        
        public override string ToString()
        {
            return $"UploadedFileName: {UploadedFileName}, Url: {Url}, Id: {Id}";
        }
        
        public static bool operator !=(FileUploadInfo left, FileUploadInfo right)
        {
            return !Equals(left, right);
        }
        
        public static bool operator ==(FileUploadInfo left, FileUploadInfo right)
        {
            return Equals(left, right);
        }
        
        public override int GetHashCode()
        {
            unchecked
            {
                // Only the first field is multiplied by 397; Url and Id are XORed in directly, so
                // swapping their values gives the same hash. Null fields count as 0.
                return ((UploadedFileName != null ? UploadedFileName.GetHashCode() : 0) * 397) ^ (Url != null ? Url.GetHashCode() : 0) ^ (Id != null ? Id.GetHashCode() : 0);
            }
        }
        
        public override bool Equals(object? other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Exact type match rather than "is"; with the class sealed both give the same result.
            return other.GetType() == GetType() && Equals((FileUploadInfo) other);
        }
        
        public bool Equals(FileUploadInfo? other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(UploadedFileName, other.UploadedFileName) && string.Equals(Url, other.Url) && string.Equals(Id, other.Id);
        }
        
        /// <summary>
        /// Shallow copy; strings are immutable, so sharing them is enough for an independent
        /// instance.
        /// </summary>
        public FileUploadInfo Clone() => new()
        {
            UploadedFileName = UploadedFileName,
            Url = Url,
            Id = Id
        };
    }
}
