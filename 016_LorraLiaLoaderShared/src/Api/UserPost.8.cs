using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Compares by UserName and Content; null on either side is handled, and two null properties
    /// count as equal.
    /// </summary>
    public sealed class UserPost : IEquatable<UserPost>
    {
        public string UserName { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// The printed label differs from the class name, so searches for this type in logs should
        /// use that label.
        /// </summary>
        public override string ToString() => $"HttpAuthMessage(UserName={UserName}, Content={Content})";
        public static bool operator !=(UserPost left, UserPost right) => !(left == right);
        public static bool operator ==(UserPost left, UserPost right) => Equals(left, right);

        /// <summary>
        /// Properties are settable, so the hash changes if an instance is mutated while stored in a
        /// hash set or dictionary key.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = UserName?.GetHashCode() ?? 0;
                // Multiplying by 397 before xor keeps swapped values from hashing alike; unchecked
                // lets it wrap on overflow.
                result = (result * 397) ^ (Content?.GetHashCode() ?? 0);
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj)) return true;
            switch (obj)
            {
                case null:
                    return false;
                case UserPost _:
                    return Equals((UserPost) obj);
                default:
                    return false;
            }
        }
        

        public bool Equals(UserPost other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return UserName == other.UserName && Content == other.Content;
        }
    }
}
