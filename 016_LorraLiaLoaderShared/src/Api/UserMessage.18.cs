/*
 * Carries a user name and message content, with equality, hashing and copying defined over exactly
 * those two strings.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserMessage : IEquatable<UserMessage>
    {
        public string UserName { get; set; }
        public string Content { get; set; }
        public override string ToString()
        {
            return $"UserMessage {{ UserName = {UserName}, Content = {Content} }}";
        }
        public static bool operator !=(UserMessage left, UserMessage right)
        {
            return !(left == right);
        }
        public static bool operator ==(UserMessage left, UserMessage right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }
        public override int GetHashCode()
        {
            return HashCode.Combine(UserName, Content);
        }
        public override bool Equals(object other)
        {
            // An object of another type casts to null here, so Equals returns false rather than
            // throwing.
            return Equals(other as UserMessage);
        }
        public bool Equals(UserMessage other)
        {
            // String comparison is ordinal and case-sensitive, and matching null fields count as
            // equal, e.g. two messages with null UserName and Content "hi" are equal.
            return (((Object)null == other) ? false : (Object.ReferenceEquals(this, other) || (UserName == other.UserName && Content == other.Content)));
        }
        public UserMessage Clone()
        {
            return new UserMessage()
            {
                UserName = UserName, Content = Content
            };
        }
    }
}
