/*
 * Pairs a username with a password hash as a mutable value whose equality and hash cover both
 * fields, while ToString prints only the username.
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
            return $"{nameof(Username)}: {Username}";
        }

        #region Equality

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
                // Uses the same 397 multiply-and-xor mix as the other request types: a null field
                // contributes 0, and overflow wraps under unchecked.
                var result = Username != null ? Username.GetHashCode() : 0;
                result = (result * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                return result;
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

            // The exact-type check means only another Credentials instance can match.
            // string.Equals then compares ordinally, and two null fields count as equal.
            return obj.GetType() == GetType() && Equals((Credentials)obj);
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

            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }

        #endregion
        
        public Credentials Clone()
        {
            // MemberwiseClone copies the two string references; strings are immutable, so the copy
            // behaves independently.
            return (Credentials)MemberwiseClone();
        }
    }
}
