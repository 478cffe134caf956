/*
 * Carries the username and password hash for a password login and gives the class value equality
 * over both strings. Two separate instances with the same fields compare equal through ==, != and
 * Equals, and they produce the same hash code.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{

    public sealed class PasswordLoginRequest : IEquatable<PasswordLoginRequest>
    {
        /// <summary>
        /// Username
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Password hash
        /// </summary>
        public string PasswordHash { get; set; }

        public override string ToString()
        {
            // The hash is printed as asterisks, so logging the request never shows it.
            return
                $"{nameof(Username)}: {Username}, {nameof(PasswordHash)}: ***";
        }

        public static bool operator !=(PasswordLoginRequest left, PasswordLoginRequest right)
        {
            // Calls the static object.Equals, which handles null on either side before it reaches
            // the typed Equals.
            return !Equals(left, right);
        }

        public static bool operator ==(PasswordLoginRequest left, PasswordLoginRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var result = Username != null ? Username.GetHashCode() : 0;
                // Multiplying by 397 before the XOR keeps the order of the fields in the result,
                // so swapped values usually hash differently. A null field counts as 0.
                result = (result * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                return result;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is PasswordLoginRequest other && Equals(other);
        }

        public bool Equals(PasswordLoginRequest other)
        {
            return !(other is null) &&
                   Username == other.Username &&
                   PasswordHash == other.PasswordHash;
        }
    }

}
