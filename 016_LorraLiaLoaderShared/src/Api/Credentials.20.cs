/*
 * Holds a username and password hash as a mutable object compared by value. The == operator
 * settles reference identity and a null left operand itself, then hands off to
 * Equals(Credentials). That method compares the type contract and then each field in declaration
 * order. GetHashCode folds the same fields, so equal instances hash alike.
 */
#pragma warning disable
using global::RestEase;
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class Credentials : IEquatable<Credentials>
    {
        private string username;

        private string passwordHash;

        /// <summary>
        /// Both sides must report the same contract type in Equals, so an object of another runtime
        /// type never compares equal even when its fields match.
        /// </summary>
        private Type EqualityContract => typeof(Credentials);

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
            }
        }
        public string PasswordHash
        {
            get
            {
                return passwordHash;
            }
            set
            {
                passwordHash = value;
            }
        }

        /// <summary>
        /// Copies both field references into the new instance, so the clone and the original share
        /// the same string objects.
        /// </summary>
        private Credentials(Credentials other)
        {
            username = other.username;
            passwordHash = other.passwordHash;
        }

        public Credentials()
        {
        }

        /// <summary>
        /// Built from == by comparing its 1-or-0 result against ArrayData.GetInt(1), so any change
        /// to == changes != as well.
        /// </summary>
        public static bool operator !=(Credentials r1, Credentials r2)
        {
            return (r1 == r2 ? 1 : 0) == ArrayData.GetInt(1);
        }

        public static bool operator ==(Credentials r1, Credentials r2)
        {
            if (ReferenceEquals(r1, r2))
            {
                return ArrayData.GetInt(0) != 0;
            }
            if (ReferenceEquals(r1, null))
            {
                return ArrayData.GetInt(1) != 0;
            }
            return r1.Equals(r2);
        }

        public override int GetHashCode()
        {
            // Multiply-and-add fold: start with the contract type's hash, multiply by
            // ArrayData.GetInt(42), add username's hash, multiply again, then add passwordHash's
            // hash; a null field hashes as 0 under the default comparer.
            return (EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(username)) * ArrayData.GetInt(42) + EqualityComparer<string>.Default.GetHashCode(passwordHash);
        }

        public override bool Equals(object? other)
        {
            return Equals(other as Credentials);
        }

        public bool Equals(Credentials? other)
        {
            // A null argument, a differing contract or a differing username returns the
            // ArrayData.GetInt(1) test at once; the password hash is compared only when all of
            // these pass.
            if (ReferenceEquals(other, null)
                || EqualityContract != other.EqualityContract
                || !EqualityComparer<string>.Default.Equals(username, other.username))
            {
                return ArrayData.GetInt(1) != 0;
            }
            return EqualityComparer<string>.Default.Equals(passwordHash, other.passwordHash);
        }

        public Credentials Clone()
        {
            return new Credentials(this);
        }
    }
}
