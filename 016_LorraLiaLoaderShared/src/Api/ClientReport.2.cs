/*
 * Carries a client's username, version and free-form content. Equality and hashing use only
 * Username and ClientVersion, so Content never affects ==, Equals or GetHashCode. Clone copies all
 * three properties into a new instance.
 */
using Google.Protobuf;
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ClientReport : IEquatable<ClientReport>
    {
        public string Username { get; set; }
        public string ClientVersion { get; set; }
        public string Content { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Content is left out of the text, so logging a report shows only who sent it and from
            // which version.
            return $@"{nameof(ClientReport)} {{ {nameof(Username)} = {Username}, {nameof(ClientVersion)} = {ClientVersion} }}";
        }

        public static bool operator !=(ClientReport left, ClientReport right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(ClientReport left, ClientReport right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiply wrap on overflow instead of throwing. A null
                // property adds 0, so Username null and ClientVersion "2.0" hash to just the hash
                // of "2.0".
                return ((Username != null ? Username.GetHashCode() : 0) * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact runtime type check rather than an is test, so only another ClientReport can
            // match.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((ClientReport) obj);
        }

        public bool Equals(ClientReport other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Ordinal string comparison, and two null values count as equal.
            return string.Equals(Username, other.Username) && string.Equals(ClientVersion, other.ClientVersion);
        }

        public ClientReport Clone()
        {
            return new ClientReport
            {
                Username = Username,
                ClientVersion = ClientVersion,
                Content = Content
            };
        }
    }  
}
