namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Equal only when name, link and identifier all match ordinally; a different Id alone makes
    /// two otherwise identical files unequal.
    /// </summary>
    public sealed class UploadedFileInfo : global::System.IEquatable<UploadedFileInfo>
    {
        public string UploadedFileName { get; set; } = "";

        public string Url { get; set; } = "";
        
        public string Id { get; set; } = "";

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"UploadedFileInfo {{ UploadedFileName = {UploadedFileName}, Url = {Url}, Id = {Id} }}";
        }

        /// <inheritdoc/>
        public static bool operator !=(UploadedFileInfo left, UploadedFileInfo right) => !(left == right);
        /// <inheritdoc/>
        public static bool operator ==(UploadedFileInfo left, UploadedFileInfo right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            return !ReferenceEquals(left, null) && left.Equals(right);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Must keep the same three fields as Equals, or equal instances could hash
            // differently.
            return global::System.HashCode.Combine(UploadedFileName, Url, Id);
        }

        /// <inheritdoc/>
        public override bool Equals(object other) => this == (other as UploadedFileInfo);
        /// <inheritdoc/>
        public bool Equals(UploadedFileInfo other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return string.Equals(UploadedFileName, other.UploadedFileName, global::System.StringComparison.Ordinal)
                   && string.Equals(Url, other.Url, global::System.StringComparison.Ordinal)
                   && string.Equals(Id, other.Id, global::System.StringComparison.Ordinal);
        }
    }
}
