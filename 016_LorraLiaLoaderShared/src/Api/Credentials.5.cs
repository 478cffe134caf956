/*
 * Holds a user name and password hash, with value equality over both strings, a matching 17/31
 * hash code and a shallow Clone.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class Credentials : IEquatable<Credentials>
    {
        public string Username
        {
            get;
            set;
        }
        public string PasswordHash
        {
            get;
            set;
        }

        public override string ToString()
        {
            return $"{{ {nameof(Username)} = {this.Username}, {nameof(PasswordHash)} = {this.PasswordHash} }}";
        }
        
        public static bool operator !=(Credentials left, Credentials right)
        {
            return !(left == right);
        }
        
        /// <summary>
        /// The same reference or two nulls are equal and a single null is unequal; any other pair
        /// goes through object.Equals to the typed Equals.
        /// </summary>
        public static bool operator ==(Credentials left, Credentials right)
        {
            if (ReferenceEquals(left, right))
                return true;
            if (left is null || right is null)
                return false;
            return Equals(left, right);
        }
        
        public override int GetHashCode()
        {
            // Both fields must be non-null before hashing, because a null one makes GetHashCode
            // throw NullReferenceException.
            int result = 17;
            result = unchecked(31 * result + this.Username.GetHashCode());
            result = unchecked(31 * result + this.PasswordHash.GetHashCode());
            return result;
        }
        
        public override bool Equals(object obj)
        {
            return obj is Credentials other && Equals(other);
        }
        
        public bool Equals(Credentials other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Both fields use ordinal string ==, so the hash is matched exactly as stored text.
            return Username == other.Username && PasswordHash == other.PasswordHash;
        }
        
        public Credentials Clone()
        {
            return (Credentials) MemberwiseClone();
        }
    }
}
