/*
 * Pairs a username with a password hash as a mutable value object, compared and hashed over both
 * strings. Equality is ordinal and case-sensitive, and the operators go through object.Equals, so
 * null operands are resolved before the typed Equals is reached.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class CredentialsRequest : IEquatable<CredentialsRequest>
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }

        public override string ToString()
        {
            return $"{nameof(Username)}: {Username}, {nameof(PasswordHash)}: {PasswordHash}";
        }

        public static bool operator !=(CredentialsRequest left, CredentialsRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(CredentialsRequest left, CredentialsRequest right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Username's hash times 397, XORed with PasswordHash's hash; when both are null the result
        /// is 0. String hash codes can differ between processes, so the result should not be
        /// stored.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked {
                return ((Username is not null ? Username.GetHashCode() : 0) * 397) ^ (PasswordHash is not null ? PasswordHash.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is CredentialsRequest typedOther && Equals(typedOther);
        }

        public bool Equals(CredentialsRequest other)
        {
            return string.Equals(Username, other.Username, StringComparison.Ordinal) && string.Equals(PasswordHash, other.PasswordHash, StringComparison.Ordinal);
        }
    }
}
