using System;
using Google.Protobuf;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Request carrying a user's content with the client version it came from.
    /// </summary>
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }

        public override string ToString()
        {
            // Content is printed in full, so large content makes ToString output large as well.
            return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(Content)}: {Content}";
        }
        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 0;
                result = (result * 397) ^ (Username != null ? Username.GetHashCode() : 0);
                result = (result * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                result = (result * 397) ^ (Content != null ? Content.GetHashCode() : 0);
                return result;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ContentRequest) obj);
        }

        public bool Equals(ContentRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // All three fields are compared ordinally; null equals only null.
            return string.Equals(this.Username, other.Username, StringComparison.Ordinal) &&
                   string.Equals(this.ClientVersion, other.ClientVersion, StringComparison.Ordinal) &&
                   string.Equals(this.Content, other.Content, StringComparison.Ordinal);
        }

        public ContentRequest Clone()
        {
            return new ContentRequest
            {
                Username = this.Username,
                ClientVersion = this.ClientVersion,
                Content = this.Content,
            };
        }
    }
}
