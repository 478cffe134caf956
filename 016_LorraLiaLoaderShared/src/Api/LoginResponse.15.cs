using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Equality covers the version, license, token and the dictionary reference.
    /// </summary>
    public sealed class LoginResponse : IEquatable<LoginResponse> {
        /// <summary>Version of server</summary>
        public Version ServerVersion { get; set; }

        public string License { get; set; }

        public string Token { get; set; }

        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public static bool operator !=(LoginResponse left, LoginResponse right) {
            return !(left == right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right) {
            // Two nulls are equal; a null left side yields false.
            return ReferenceEquals(left, right) || left?.Equals(right) == true;
        }

        /// <summary>
        /// Provides hash code based on IEquatable&lt;A&gt; interface
        /// </summary>
        public override int GetHashCode() {
            int hash = 1;
            // Null fields are skipped, so an all-null response hashes to 1.
            if (ServerVersion != null) hash ^= ServerVersion.GetHashCode();
            if (!string.IsNullOrEmpty(License)) hash ^= License.GetHashCode();
            if (!string.IsNullOrEmpty(Token)) hash ^= Token.GetHashCode();
            // Uses the dictionary's own hash, which for ordinary dictionaries is per instance, not
            // per contents.
            if (AssemblyKeyByName != null) hash ^= AssemblyKeyByName.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Checks equality of this object with another one of the same type
        /// using IEquatable&lt;A&gt; interface
        /// </summary>
        public override bool Equals(object other) {
            return Equals(other as LoginResponse);
        }

        /// <summary>
        /// Checks equality of this object with another one of the same type
        /// using IEquatable&lt;A&gt; interface
        /// </summary>
        public bool Equals(LoginResponse other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            // Dictionaries are compared by their own Equals, so two separate dictionaries with
            // identical entries usually compare unequal.
            return Equals(ServerVersion, other.ServerVersion)
                && License == other.License
                && Token == other.Token
                && Equals(AssemblyKeyByName, other.AssemblyKeyByName);
        }
    }
}
