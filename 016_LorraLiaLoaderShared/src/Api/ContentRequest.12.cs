/*
 * Mutable request payload pairing a username and client version with a content string, compared by
 * value across all three strings. ToString serializes it through Format.CreateJsonContract, the
 * operators route through Equals, and Clone gives a shallow copy.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ContentRequest : IEquatable<ContentRequest>
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }

        public override string ToString()
        {
            return Format.CreateJsonContract(this);
        }

        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            // object.Equals(left, right) returns true for the same reference or for two nulls. It
            // returns false if only one side is null, and otherwise calls the instance Equals.
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields add 0, and unchecked lets the 397 multiply wrap instead of throwing.
                // Changing a property after storing the object in a hashed collection changes its
                // hash.
                var hashCode = (Username != null ? Username.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Content != null ? Content.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as ContentRequest);
        }

        public bool Equals(ContentRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            return string.Equals(Username, other.Username) && string.Equals(ClientVersion, other.ClientVersion) && string.Equals(Content, other.Content);
        }

        public ContentRequest Clone()
        {
            return (ContentRequest) MemberwiseClone();
        }
    }
}
