using System;
using Google.Protobuf;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Username and password hash pair with ordinal value equality.
    /// </summary>
    public sealed class CredentialsRequest : IEquatable<CredentialsRequest>
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }

        public override string ToString()
        {
            // The hash is never printed, so log output from ToString does not expose it.
            return $"{nameof(Username)}: {Username}, {nameof(PasswordHash)}: ***";
        }
        public static bool operator !=(CredentialsRequest left, CredentialsRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(CredentialsRequest left, CredentialsRequest right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 0;
                result = (result * 397) ^ (Username != null ? Username.GetHashCode() : 0);
                result = (result * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                return result;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((CredentialsRequest) obj);
        }

        public bool Equals(CredentialsRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Ordinal comparison: usernames that differ only in case are different credentials.
            return string.Equals(this.Username, other.Username, StringComparison.Ordinal) && string.Equals(this.PasswordHash, other.PasswordHash, StringComparison.Ordinal);
        }

        public CredentialsRequest Clone()
        {
            return new CredentialsRequest
            {
                Username = this.Username,
                PasswordHash = this.PasswordHash,
            };
        }
    }
}
