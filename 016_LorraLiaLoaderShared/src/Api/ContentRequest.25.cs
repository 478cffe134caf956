/*
 * Carries a username, client version and content string as a mutable data object whose equality
 * and hashing are value-based over all three strings, compared ordinally. The == and != operators
 * route through object.Equals, so a null on either side is settled before the typed Equals runs.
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
            return Equals(left, right);
        }

        /// <summary>
        /// Username's hash enters unscaled, ClientVersion's is multiplied by 397 and Content's
        /// enters unscaled, and all three are XORed; a null property contributes 0, and unchecked
        /// lets the multiplication wrap instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked {
                return (Username is not null 
                    ? Username.GetHashCode() 
                    : 0 * 397)
                ^ (ClientVersion is not null ? ClientVersion.GetHashCode() : 0) * 397 
                ^ (Content is not null ? Content.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is ContentRequest typedOther && Equals(typedOther);
        }

        /// <summary>
        /// Reads members of other, so it needs a non-null argument; each string is compared
        /// ordinally, so "Bob" and "bob" differ.
        /// </summary>
        public bool Equals(ContentRequest other)
        {
            return string.Equals(Username, other.Username, StringComparison.Ordinal) 
                   && string.Equals(ClientVersion, other.ClientVersion, StringComparison.Ordinal) 
                   && string.Equals(Content, other.Content, StringComparison.Ordinal);
        }
    }
}
