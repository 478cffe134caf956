using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : System.IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; }

        public string Url { get; set; }

        public string Id { get; set; }

        public override string ToString()
        {
            return $"UploadedFileInfo {{ UploadedFileName = {UploadedFileName}, Url = {Url}, Id = {Id} }}";
        }

        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
        {
            return !(left == right);
        }

        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            return left is object && left.Equals(right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(UploadedFileName, Url, Id);
        }

        public override bool Equals(object other)
        {
            return Equals(other as UploadedFileInfo);
        }

        public bool Equals(UploadedFileInfo other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return string.Equals(UploadedFileName, other.UploadedFileName, StringComparison.Ordinal)
                   && string.Equals(Url, other.Url, StringComparison.Ordinal)
                   && string.Equals(Id, other.Id, StringComparison.Ordinal);
        }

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
