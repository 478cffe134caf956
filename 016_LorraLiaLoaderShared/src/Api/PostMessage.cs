/*
 * Holds a user name and message content as settable strings with value semantics. Equals compares
 * both strings, GetHashCode mixes the same two fields, and == and != delegate to Equals, so every
 * comparison path agrees; Clone copies both values into a new instance.
 */
using System;
using Google.Protobuf.WellKnownTypes;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class PostMessage : IEquatable<PostMessage>
    {
        public string UserName { get; set; }

        public string Content { get; set; }

        public override string ToString()
        {
            var userNameText = $"UserName = '{this.UserName}'";
            var contentText = $"Content = '{this.Content}'";
                
            return $"{userNameText}, {contentText}";
        }

        public static bool operator !=(PostMessage left, PostMessage right)
        {
            return !(left == right);
        }

        public static bool operator ==(PostMessage left, PostMessage right)
        {
            // A null left makes the null-conditional yield null, so the result is true only if
            // right is also null; a non-null left defers to Equals, which returns false for a null
            // right.
            return left?.Equals(right) ?? ReferenceEquals(right, null);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field counts as 0 and unchecked lets the multiply wrap; field hashes a
                // and b give (a * 397) ^ b.
                var hash = this.UserName == null ? default(int) : this.UserName.GetHashCode();
                hash = (hash * 397) ^ (this.Content == null ? default(int) : this.Content.GetHashCode());
                return hash;
            }
        }

        public override bool Equals(object other)
        {
            return this.Equals(other as PostMessage);
        }

        public bool Equals(PostMessage other)
        {
            // && binds tighter than ||: true for the same reference, or a non-null other with both
            // strings equal.
            return ReferenceEquals(this, other) 
                    || !ReferenceEquals(other, null)
                    && this.UserName == other.UserName
                    && this.Content == other.Content;
        }

        public PostMessage Clone()
        {
            return new PostMessage
            {
                UserName = this.UserName,
                Content = this.Content,
            };
        }
    }
}
