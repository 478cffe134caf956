/*
 * Holds a username and password hash, with value equality over both, ordinal string comparison and
 * a shallow copy.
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
            // Leaves PasswordHash out so the hash never appears in log output.
            return $"LogIn request ({nameof(Username)}: {Username})";
        }

        public static bool operator !=(Credentials left, Credentials right) => !(left == right);

        public static bool operator ==(Credentials left, Credentials right) => left is null ? right is null : left.Equals(right);

        public override int GetHashCode() => HashCode.Combine(Username, PasswordHash);

        public override bool Equals(object obj) => Equals(obj as Credentials);

        public bool Equals(Credentials other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // String == compares ordinally and case-sensitively, so usernames that differ only in
            // case are unequal. Two nulls count as equal.
            return Username == other.Username &&
                   PasswordHash == other.PasswordHash;
        }

        public Credentials Clone()
        {
            return (Credentials) MemberwiseClone();
        }
    }
}
