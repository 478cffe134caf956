using System;
using System.Collections.Generic;
using LorraLia.Loader.Shared.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Credentials-only message. Equality and hashing use both fields.
    /// </summary>
    public sealed class AuthRequest : IEquatable<AuthRequest>
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        public override string ToString()
        {
            // As with the login message, at most three characters of the hash are written to logs.
            return
                $"[AuthRequest] Username: {Username}, PasswordHash: {(!string.IsNullOrEmpty(PasswordHash) ? PasswordHash.Substring(0, Math.Min(3, PasswordHash.Length)) : PasswordHash)}";
        }

        public static bool operator !=(AuthRequest left, AuthRequest right) => !(left == right);

        public static bool operator ==(AuthRequest left, AuthRequest right) => EqualityComparer<AuthRequest>.Default.Equals(left, right);

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field contributes 0. The order Username then PasswordHash must match the
                // hash in Equals.
                var hashCode = Username?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (PasswordHash?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public override bool Equals(object other) => Equals(other as AuthRequest);

        public bool Equals(AuthRequest other)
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

        /// <summary>
        /// A shallow copy. Both fields are immutable strings.
        /// </summary>
        public AuthRequest Clone()
        {
            return new AuthRequest
            {
                Username = Username,
                PasswordHash = PasswordHash
            };
        }
    }
}
