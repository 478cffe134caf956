using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Username and password hash with value equality.
    /// </summary>
    public sealed class Credentials : IEquatable<Credentials> {

        /// <summary>Login</summary>
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        public static bool operator !=(Credentials left, Credentials right) {
            return !(left == right);
        }

        public static bool operator ==(Credentials left, Credentials right) {
            // Two nulls are equal; a null left side yields false instead of throwing.
            return ReferenceEquals(left, right) || left?.Equals(right) == true;
        }

        /// <summary>
        /// Provides hash code based on IEquatable&lt;A&gt; interface
        /// </summary>
        public override int GetHashCode() {
            // Starting at 1 means all-empty credentials hash to 1; identical username and hash
            // strings cancel out under XOR.
            int hash = 1;
            if (!string.IsNullOrEmpty(Username)) hash ^= Username.GetHashCode();
            if (!string.IsNullOrEmpty(PasswordHash)) hash ^= PasswordHash.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Checks equality of this object with another one of the same type
        /// using IEquatable&lt;A&gt; interface
        /// </summary>
        public override bool Equals(object other) {
            return Equals(other as Credentials);
        }

        /// <summary>
        /// Checks equality of this object with another one of the same type
        /// using IEquatable&lt;A&gt; interface
        /// </summary>
        public bool Equals(Credentials other) {
            // Null is never equal, even to an instance whose fields are all null.
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            // Ordinal comparison, so usernames differing only in case are different.
            return Username == other.Username
                && PasswordHash == other.PasswordHash;
        }
    }
}
