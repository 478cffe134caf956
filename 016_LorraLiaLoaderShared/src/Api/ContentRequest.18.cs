/*
 * Holds a user name, client version and content string with value equality: instances are equal
 * when all three strings match, and == and != call Equals rather than compare references.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ContentRequest : IEquatable<ContentRequest> {
        public string Username { get; set; }

        /// <summary>Version of client</summary>
        public string ClientVersion { get; set; }

        public string Content { get; set; }

        public static bool operator !=(ContentRequest left, ContentRequest right) {
            return !(left == right);
        }

        public static bool operator ==(ContentRequest left, ContentRequest right) {
            // Two nulls match by reference; a null left makes left?.Equals yield null, not true,
            // so the result is false.
            return ReferenceEquals(left, right) || left?.Equals(right) == true;
        }

        public override int GetHashCode() {
            // XORs each non-empty string's hash into 1, so null or empty fields add nothing; an
            // all-empty request hashes to 1.
            int hash = 1;
            if (!string.IsNullOrEmpty(Username)) hash ^= Username.GetHashCode();
            if (!string.IsNullOrEmpty(ClientVersion)) hash ^= ClientVersion.GetHashCode();
            if (!string.IsNullOrEmpty(Content)) hash ^= Content.GetHashCode();
            return hash;
        }

        public override bool Equals(object other) {
            return Equals(other as ContentRequest);
        }

        public bool Equals(ContentRequest other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            return Username == other.Username
                && ClientVersion == other.ClientVersion
                && Content == other.Content;
        }
    }
}
