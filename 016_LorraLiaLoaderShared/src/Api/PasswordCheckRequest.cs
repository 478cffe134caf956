/*
 * Pairs a username with a password hash for a check request and gives the pair value equality.
 * Both strings must match ordinally, with two nulls counting as a match, and the hash code is
 * built from the same two fields.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TordaLor.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class PasswordCheckRequest : IEquatable<PasswordCheckRequest>
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }
        

        public override string ToString()
        {
            return this.ToJson();
        }

        #region Equality

        public static bool operator !=(PasswordCheckRequest left, PasswordCheckRequest right)
        {
            return !(left == right);
        }

        /// <summary>
        /// EqualityComparer.Default settles null operands itself, so null == null is true and a
        /// null against any instance is false, without calling Equals(PasswordCheckRequest).
        /// </summary>
        public static bool operator ==(PasswordCheckRequest left, PasswordCheckRequest right)
        {
            return EqualityComparer<PasswordCheckRequest>.Default.Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Username, PasswordHash);
        }

        public override bool Equals(object obj)
        {
            return obj is PasswordCheckRequest other && Equals(other);
        }

        public bool Equals(PasswordCheckRequest other)
        {
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }

        #endregion
    }
}
