/*
 * Pairs a user name with a content string as a value object. Equality and hashing cover both
 * properties, and the operators route through object.Equals to handle nulls.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserContent : IEquatable<UserContent>
    {
        public string UserName { get; set; }
        
        public string Content { get; set; }
        
        public override string ToString()
        {
            return $"{nameof(UserName)}: {UserName}, {nameof(Content)}: {Content}";
        }

        public static bool operator !=(UserContent left, UserContent right)
        {
            return !(left == right);
        }

        public static bool operator ==(UserContent left, UserContent right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked {
                return ((UserName is not null ? UserName.GetHashCode() : 0) * 397) ^ (Content is not null ? Content.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is UserContent typedOther && Equals(typedOther);
        }

        /// <summary>
        /// String == is also an ordinal comparison, so both properties are matched
        /// case-sensitively, which agrees with GetHashCode.
        /// </summary>
        public bool Equals(UserContent other)
        {
            return string.Equals(UserName, other.UserName, StringComparison.Ordinal) 
                   && Content == other.Content;
        }
    }
}
