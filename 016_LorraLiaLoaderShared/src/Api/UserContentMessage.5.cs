using System;
using Google.Protobuf;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// A user name and content pair with ordinal value equality.
    /// </summary>
    public sealed class UserContentMessage : IEquatable<UserContentMessage>
    {
        public string UserName { get; set; }
        public string Content { get; set; }

        public override string ToString()
        {
            return $"{nameof(UserName)}: {UserName}, {nameof(Content)}: {Content}";
        }
        public static bool operator !=(UserContentMessage left, UserContentMessage right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(UserContentMessage left, UserContentMessage right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 0;
                result = (result * 397) ^ (UserName != null ? UserName.GetHashCode() : 0);
                result = (result * 397) ^ (Content != null ? Content.GetHashCode() : 0);
                return result;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact runtime type match keeps Equals symmetric.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((UserContentMessage) obj);
        }

        public bool Equals(UserContentMessage other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Null fields compare equal only to null, never to an empty string.
            return string.Equals(this.UserName, other.UserName, StringComparison.Ordinal) && string.Equals(this.Content, other.Content, StringComparison.Ordinal);
        }

        public UserContentMessage Clone()
        {
            return new UserContentMessage
            {
                UserName = this.UserName,
                Content = this.Content,
            };
        }
    }
}
