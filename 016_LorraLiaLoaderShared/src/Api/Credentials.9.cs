/*
 * Holds a user name and password hash, compared and hashed by value over both fields.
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
            // Prints only the user name, leaving the password hash out of the text even though it
            // takes part in equality and hashing.
            return $"{nameof(Username)}: {Username}";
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
            // Combines the same two fields that Equals compares, so equal credentials always give
            // equal hash codes.
            return HashCode.Combine(Username, PasswordHash);
        }

        public override bool Equals(object obj)
        {
            return obj is Credentials other && Equals(other);
        }

        public bool Equals(Credentials other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Username == other.Username && PasswordHash == other.PasswordHash;
        }
    }
}
