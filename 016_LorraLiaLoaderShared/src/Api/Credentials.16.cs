using System;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Username and password-hash pair. Equality and hashing use both fields.
    /// </summary>
    public sealed class Credentials : IEquatable<Credentials>
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }

        /// <summary>
        /// The JSON output includes PasswordHash.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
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
                // Null fields count as 0. The username's hash is multiplied by 397 before being
                // XOR-ed with the password hash's.
                return ((Username != null ? Username.GetHashCode() : 0) * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is Credentials other && Equals(other);
        }

        public bool Equals(Credentials other)
        {
            // Ordinal comparison, so case differences in either field make the credentials
            // unequal.
            return other != null && Username == other.Username && PasswordHash == other.PasswordHash;
        }

        public Credentials Clone() => new Credentials
        {
            Username = Username,
            PasswordHash = PasswordHash
        };
    }
}
