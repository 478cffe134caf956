/*
 * Describes an uploaded file by name, URL and id with value equality over all three strings, so
 * the operators, both Equals overloads and GetHashCode agree on which instances match.
 */
namespace LorraLia.Loader.Shared.Api
{
    public sealed class UploadedFileInfo : global::System.IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName
        {
            get;
            set;
        }

        public string Url
        {
            get;
            set;
        }

        public string Id
        {
            get;
            set;
        }

        public override string ToString()
        {
            return $"{{ \"uploadedFileName\": \"{UploadedFileName}\", \"url\": \"{Url}\", \"id\": \"{Id}\" }}";
        }

        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right)
        {
            return !(left == right);
        }

        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            return object.ReferenceEquals(left, right) || left?.Equals(right) == true;
        }

        public override int GetHashCode()
        {
            // Each non-empty field is XORed into a start of 1, so with all three null or empty the
            // hash stays 1, and swapping two field values keeps the same hash.
            int hash = 1;
            if (!string.IsNullOrEmpty(UploadedFileName)) hash ^= UploadedFileName.GetHashCode();
            if (!string.IsNullOrEmpty(Url)) hash ^= Url.GetHashCode();
            if (!string.IsNullOrEmpty(Id)) hash ^= Id.GetHashCode();
            return hash;
        }

        public override bool Equals(object? other)
        {
            return object.ReferenceEquals(this, other) || other is UploadedFileInfo info && Equals(info);
        }

        public bool Equals(UploadedFileInfo? other)
        {
            // String == is ordinal and case-sensitive, so a null field differs from an empty one
            // even though both leave the hash unchanged.
            return object.ReferenceEquals(this, other) ||
                   other is object &&
                   other.UploadedFileName == UploadedFileName &&
                   other.Url == Url &&
                   other.Id == Id;
        }
    }
}
