/*
 * Carries a user name and message content as a mutable value, with field-wise equality, a hash
 * that matches it, a JSON-shaped ToString and a Duplicate copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserMessage : IEquatable<UserMessage>
    {
        public global::System.String UserName { get; set; }
        public global::System.String Content { get; set; }

        public override global::System.String ToString()
        {
            return $"{{ \"userName\": \"{UserName}\", \"content\": \"{Content}\" }}";
        }

        public static bool operator !=(UserMessage left, UserMessage right) => !Equals(left, right);

        /// <summary>
        /// Goes through object.Equals(a, b), so two null references count as equal.
        /// </summary>
        public static bool operator ==(UserMessage left, UserMessage right) => Equals(left, right);

        public override Int32 GetHashCode()
        {
            // Null and empty fields both add nothing, so an instance with both fields empty hashes
            // to 1.
            var hash = 1;
            if (!string.IsNullOrEmpty(UserName)) hash ^= UserName.GetHashCode();
            if (!string.IsNullOrEmpty(Content)) hash ^= Content.GetHashCode();
            return hash;
        }

        public override Boolean Equals(Object other) => Equals(other as UserMessage);

        public bool Equals(UserMessage other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // String != compares by value and treats two nulls as equal.
            if (UserName != other.UserName) return false;
            if (Content != other.Content) return false;

            return true;
        }

        public UserMessage Duplicate()
        {
            // Copies the string references into a new, independent instance.
            return new UserMessage()
            {
                UserName = UserName,
                Content = Content
            };
        }
    }
}
