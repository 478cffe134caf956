/*
 * Holds a user name, client version and content string as a mutable object with value equality
 * over all three fields, a matching hash code and a shallow Clone.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        public string Username
        {
            get;
            set;
        }
        public string ClientVersion
        {
            get;
            set;
        }
        public string Content
        {
            get;
            set;
        }

        public override string ToString()
        {
            return $"{{ {nameof(Username)} = {this.Username}, {nameof(ClientVersion)} = {this.ClientVersion}, {nameof(Content)} = {this.Content} }}";
        }
        
        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            return !(left == right);
        }
        
        /// <summary>
        /// The same reference, including two nulls, is equal and exactly one null is unequal;
        /// otherwise the static object.Equals call reaches the typed Equals below through the
        /// object override.
        /// </summary>
        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (left is null || right is null)
                return false;
            return Equals(left, right);
        }
        
        public override int GetHashCode()
        {
            int result = 17;
            result = unchecked(31 * result + (this.Username?.GetHashCode() ?? 0));
            result = unchecked(31 * result + (this.ClientVersion?.GetHashCode() ?? 0));
            // A null field hashes as 0, consistent with Equals treating two null values as
            // equal.
            result = unchecked(31 * result + (this.Content?.GetHashCode() ?? 0));
            return result;
        }
        
        public override bool Equals(object obj)
        {
            return obj is ContentRequest other && Equals(other);
        }
        
        public bool Equals(ContentRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // ClientVersion goes through object.Equals, which gives the same result for two
            // strings as the == used on the other two fields.
            return Username == other.Username && Equals(ClientVersion, other.ClientVersion) && Content == other.Content;
        }
        
        /// <summary>
        /// MemberwiseClone makes a shallow copy; since every field is an immutable string, sharing
        /// the instances cannot leak changes between copy and source.
        /// </summary>
        public ContentRequest Clone()
        {
            return (ContentRequest) MemberwiseClone();
        }
    }
}
