/*
 * Carries a username and password hash as a value object. Two instances compare equal exactly when
 * both strings match ordinally, and the hash code is built from the same two fields, so it agrees
 * with Equals.
 */
using System;
namespace LorraLia.Loader.Shared.Api
{
    public sealed class CredentialsRequest : IEquatable<CredentialsRequest>
    {
    #region Overrides

        public override string ToString()
        {
            // Only the username goes into the text; the password hash is left out.
            return $"{nameof(Username)}: {Username}";
        }

        public static bool operator !=(CredentialsRequest left, CredentialsRequest right)
        {
            // The static object.Equals makes both operators null-tolerant: two nulls are equal,
            // one null is unequal, and otherwise the instance Equals runs.
            return !Equals(left, right);
        }

        public static bool operator ==(CredentialsRequest left, CredentialsRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Username, PasswordHash);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is CredentialsRequest other && Equals(other);
        }

        public bool Equals(CredentialsRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Username == other.Username && PasswordHash == other.PasswordHash;
        }

    #endregion

        public string Username { get; set; }

        public string PasswordHash { get; set; }
    }
}
