/*
 * Carries a request made of a user name, a client version and a content string. Equality and
 * hashing cover all three strings, so two requests with the same text compare and hash alike.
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
            return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(Content)}: {Content}";
        }

        public static bool operator !=(ContentRequest left, ContentRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right)
        {
            // Goes through the static object.Equals, which returns true when both sides are null
            // and false when only one is. Otherwise it calls the overridden Equals, so == and !=
            // never throw on null operands.
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Username, ClientVersion, Content);
        }

        public override bool Equals(object obj)
        {
            return obj is ContentRequest other && Equals(other);
        }

        public bool Equals(ContentRequest other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // String == is ordinal and case-sensitive, and a null field never matches an empty
            // one.
            return Username == other.Username && ClientVersion == other.ClientVersion && Content == other.Content;
        }
    }
}
