/*
 * Username and password hash pair with value equality over both strings; ToString serializes
 * through Format.CreateJsonContract and Clone copies shallowly.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class Credentials : IEquatable<Credentials>
    {
        public string Username { get; set; }
        public string PasswordHash { get; set; }

        public override string ToString()
        {
            return Format.CreateJsonContract(this);
        }

        public static bool operator !=(Credentials left, Credentials right)
        {
            return !(left == right);
        }

        public static bool operator ==(Credentials left, Credentials right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Uses the same 397 multiply-xor scheme as the other payloads. Two null fields
                // give 0, and two instances whose Equals is true always get the same result.
                var hashCode = (Username != null ? Username.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as Credentials);
        }

        public bool Equals(Credentials other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // string.Equals is ordinal and case-sensitive, so "Bob" and "bob" differ, while two
            // null fields count as equal.
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }

        public Credentials Clone()
        {
            return (Credentials) MemberwiseClone();
        }
    }
}
