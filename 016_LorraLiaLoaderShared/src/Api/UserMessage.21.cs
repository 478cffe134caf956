/*
 * Pairs a user name with message content and gives it value equality over both strings, compared
 * ordinally and ignoring case. The hash combines the same two fields with the same comparer, and
 * the operators route through object.Equals into the typed Equals. Clone returns a field-by-field
 * copy.
 */
using System;
using System.Diagnostics;
using JetBrains.Annotations;

namespace LorraLia.Loader.Shared.Api
{
    [DebuggerDisplay("{" + nameof(ToString) + "()}")]
    public sealed class UserMessage : IEquatable<UserMessage>
    {
        [CanBeNull]
        public string UserName { get; set; }
			
        [CanBeNull]
        public string Content { get; set; }
        
        /// <summary>
        /// A null part renders as empty text, e.g. a null UserName with Content "hi" gives ": hi".
        /// </summary>
        public override string ToString() => $"{UserName}: {Content}"; 
        
        public static bool operator !=(UserMessage left, UserMessage right)
        {
            return !(left == right);
        }

        public static bool operator ==(UserMessage left, UserMessage right)
        {
            // object.Equals returns true for two nulls and false when only one side is null,
            // before calling the override.
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (UserName != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(UserName) : 0);
                // Combines as h(UserName)*397 XOR h(Content), wrapping on overflow; a null part
                // contributes 0.
                hashCode = (hashCode * 397) ^ (Content != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(Content) : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return obj is UserMessage other && Equals(other);
        }

        public bool Equals(UserMessage other)
        {
            // Null matches only null, not an empty string.
            return !(other is null) &&
                   string.Equals(UserName, other.UserName, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(Content, other.Content, StringComparison.OrdinalIgnoreCase);
        }

        public UserMessage Clone()
        {
            return new UserMessage
            {
                UserName = UserName,
                Content = Content
            };
        }
    }
}
