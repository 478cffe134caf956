/*
 * A mutable pair of user name and content whose equality and hash are based on both values.
 * Equals(object) and both operators end in the typed Equals, so instances holding equal strings
 * match, and ToString prints both.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserMessage : IEquatable<UserMessage>
    {
        public string UserName { get;  set; }

        public string Content { get;  set; }

        public override string ToString()
        {
            return $"{nameof(UserName)}: {UserName}, {nameof(Content)}: {Content}";
        }

        public static bool operator !=(UserMessage left, UserMessage right)
        {
            // Object.Equals returns true for two nulls and false when just one side is null, and
            // only then calls the override, so nulls are fine here.
            return !Equals(left, right);
        }

        public static bool operator ==(UserMessage left, UserMessage right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (UserName != null ? UserName.GetHashCode() : 0);
                // A null Content hashes as 0, the same as a null UserName.
                var contentHash = (Content != null ? Content.GetHashCode() : 0);
                // Multiplying by 397 before the XOR keeps swapped name and content from usually
                // giving the same hash.
                hashCode = (hashCode * 397) ^ contentHash;
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is UserMessage nt && Equals(nt);
        }

        public bool Equals(UserMessage other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return UserName == other.UserName && Content == other.Content;
        }
    }
}
