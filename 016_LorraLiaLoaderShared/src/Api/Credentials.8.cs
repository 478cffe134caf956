/*
 * Holds a username with a password hash and compares two instances by both values. The same user
 * with a different hash is therefore a different Credentials.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class Credentials : IEquatable<Credentials>
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // PasswordHash is kept out of the text, so it does not appear when an instance is
            // printed or logged.
            return $"{nameof(Credentials)} {{ {nameof(Username)} = {Username} }}";
        }

        public static bool operator !=(Credentials left, Credentials right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(Credentials left, Credentials right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes both fields that Equals compares, so equal instances get equal hashes.
                // Nulls count as 0 and overflow wraps.
                return ((Username != null ? Username.GetHashCode() : 0) * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((Credentials) obj);
        }

        public bool Equals(Credentials other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // string.Equals here is ordinal and null-aware, so two null hashes match.
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }

        public Credentials Clone()
        {
            // A shallow copy. Strings are immutable, so the copy and the source cannot change each
            // other through them.
            return new Credentials
            {
                Username = Username,
                PasswordHash = PasswordHash,

            };
        }
    }
}
