/*
 * Holds a user name and password hash; two instances are equal, and hash alike, exactly when both
 * strings match ordinally, both being null included, and Clone gives a separate instance with the
 * same two strings.
 */
using System;

namespace LorraLia.Loader.Shared.Api {
    public sealed class CredentialsRequest : IEquatable<CredentialsRequest>
    {
        public string Username { get; set; } = default!;

        public string PasswordHash { get; set; } = default!;

        public override string ToString()
        {
            // PasswordHash is reduced to its length, so formatting or logging a request does not
            // print the hash.
            return $"{nameof(CredentialsRequest)}: {nameof(Username)}: {Username}, {nameof(PasswordHash)}: ({(PasswordHash != null ? $"Length: {PasswordHash.Length}" : "(null)")})";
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
                var hashCode = (Username != null ? Username.GetHashCode() : 0);
                // Equal pairs always give equal hashes, since both sides hash the same two strings
                // with null counted as 0, mixed by the multiply-by-397 and XOR step.
                hashCode = (hashCode*397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The class is sealed, so this test only turns away objects of other types before the
            // cast.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((CredentialsRequest)obj);
        }

        /// <inheritdoc />
        public bool Equals(CredentialsRequest? other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }
        
        public CredentialsRequest Clone()
        {
            return new CredentialsRequest
            {
                Username = Username,
                PasswordHash = PasswordHash
            };
        }
    }
}
