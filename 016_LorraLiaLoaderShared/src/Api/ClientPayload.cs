/*
 * Carries a username, client version and content string, with equality and hashing based on
 * Username alone, so two payloads with the same Username compare equal even when version or
 * content differ.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{

    public sealed class ClientPayload : IEquatable<ClientPayload>
    {
        public string Username { get; set; }
        
        public string ClientVersion { get; set; }
        
        public string Content { get; set; }

        public override string ToString()
        {
            // Shows only the version; username and content are left out of the text.
            return $"[DownloadRequest ClientVersion={ClientVersion}]";
        }

        public static bool operator !=(ClientPayload left, ClientPayload right)
        {
            return !(left == right);
        }

        public static bool operator ==(ClientPayload left, ClientPayload right)
        {
            // object.Equals handles null on either side before calling the overridden Equals.
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // Hashes Username alone to agree with Equals; changing Username after the payload is
            // stored as a hash set or dictionary key breaks lookup.
            return Username != null ? Username.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is ClientPayload other && Equals(other);
        }

        public bool Equals(ClientPayload other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Ordinal, case-sensitive comparison; two null usernames count as equal.
            return string.Equals(Username, other.Username);
        }

        public ClientPayload Clone()
        {
            return (ClientPayload)MemberwiseClone();
        }
    }

}
