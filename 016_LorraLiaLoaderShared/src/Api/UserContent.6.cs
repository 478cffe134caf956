using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Mutable value record: two instances are equal when both strings match ordinally, and null
    /// strings compare equal to each other.
    /// </summary>
    public sealed class UserContent
        : IEquatable<UserContent>
    {
        public string UserName { get; set; }

        public string Content { get; set; }

        public override string ToString()
        {
            return $"{nameof(UserName)}: {UserName}, {nameof(Content)}: {Content}";
        }

        /// <summary>
        /// The static Equals(object, object) handles null on either side, so two null operands are
        /// equal and one null never is.
        /// </summary>
        public static bool operator !=(UserContent left, UserContent right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(UserContent left, UserContent right)
        {
            return Equals(left, right);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UserContent);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((UserName != null ? UserName.GetHashCode() : 0) * 397) ^
                       (Content != null ? Content.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// GetHashCode is overridden to match, so equal instances hash the same in dictionaries or
        /// sets.
        /// </summary>
        public bool Equals(UserContent other)
        {
            return !ReferenceEquals(other, null) &&
                   string.Equals(this.UserName, other.UserName) && 
                   string.Equals(this.Content, other.Content);
        }

        /// <summary>
        /// Shallow copy; strings are immutable, so the copy is independent.
        /// </summary>
        public UserContent Clone()
        {
            return new UserContent
            {
                UserName = UserName,
                Content = Content
            };
        }
    }
}
