/*
 * Holds the server's reply to a login: server version, license text, token and a name-to-key
 * dictionary. Equality, hashing and ToString use only ServerVersion, License and Token. Two
 * responses with different AssemblyKeyByName contents therefore still compare equal. ToString
 * includes the token.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginResponse : IEquatable<LoginResponse>
    {
        public Version ServerVersion { get; set; }
        
        /// <summary>
        /// License and Token start as empty strings while ServerVersion starts as null. A fresh
        /// instance is therefore not equal to one whose strings were set to null.
        /// </summary>
        public string License { get; set; } = string.Empty;
        
        public string Token { get; set; } = string.Empty;
        
        public IDictionary<string, string> AssemblyKeyByName { get; set; } = new Dictionary<string, string>();

        public override string ToString()
        {
            return $"{nameof(ServerVersion)}: {ServerVersion}, {nameof(License)}: {License}, {nameof(Token)}: {Token}";
        }

        #region Equality

        public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var result = ServerVersion != null ? ServerVersion.GetHashCode() : 0;
                result = (result * 397) ^ (License != null ? License.GetHashCode() : 0);
                result = (result * 397) ^ (Token != null ? Token.GetHashCode() : 0);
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

            return obj.GetType() == GetType() && Equals((LoginResponse)obj);
        }

        public bool Equals(LoginResponse other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // object.Equals handles a null ServerVersion on either side and otherwise uses
            // Version's value equality, so 1.2 equals a separate 1.2 instance.
            return Equals(ServerVersion, other.ServerVersion) && string.Equals(License, other.License)
                                                              && string.Equals(Token, other.Token);
        }

        #endregion
        
        public LoginResponse Clone()
        {
            // The clone is shallow: it shares the same AssemblyKeyByName dictionary, so a key
            // added through one is seen through the other.
            return (LoginResponse)MemberwiseClone();
        }
    }
}
