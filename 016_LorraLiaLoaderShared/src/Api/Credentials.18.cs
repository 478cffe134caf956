/*
 * Pairs a user name with a password hash as a value object. Equality and hashing cover both
 * strings and the fixed type, and Clone makes a new instance through the private constructor,
 * which copies the two string references.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class Credentials : IEquatable<Credentials>
    {
        private Type EqualityContract
        {
            get { return typeof(Credentials); }
        }

        public string Username { get; set; }
        public string PasswordHash { get; set; }

        public static bool operator !=(Credentials left, Credentials right)
        {
            return !(left == right);
        }

        public static bool operator ==(Credentials left, Credentials right)
        {
            if ((object)left == right)
            {
                return true;
            }
            return (object)left != null && left.Equals(right);
        }

        public override int GetHashCode()
        {
            // Each step multiplies the running value by -1521134295 and adds the next field's
            // hash. A null field adds 0, and overflow wraps in the default unchecked context.
            return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Username)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(PasswordHash);
        }

        public override bool Equals(object p)
        {
            return Equals(p as Credentials);
        }

        public bool Equals(Credentials p)
        {
            if ((object)this != p)
            {
                // Because the class is sealed, the EqualityContract of any non-null Credentials is
                // typeof(Credentials), so this test never fails on its own. User names are
                // compared before hashes.
                if ((object)p != null && EqualityContract == p.EqualityContract && EqualityComparer<string>.Default.Equals(Username, p.Username))
                {
                    return EqualityComparer<string>.Default.Equals(PasswordHash, p.PasswordHash);
                }
                return false;
            }
            return true;
        }

        public Credentials Clone()
        {
            return new Credentials(this);
        }

        private Credentials(Credentials obj0)
        {
            Username = obj0.Username;
            PasswordHash = obj0.PasswordHash;
        }

        public Credentials()
        {
        }
    }
}
