/*
 * Login reply carrying the server version, license text, token and a name-to-key dictionary, with
 * equality, hashing, JSON text via Format.CreateJsonContract and a shallow Clone.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginResponse : IEquatable<LoginResponse>
    {
        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            return Format.CreateJsonContract(this);
        }

        public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = ServerVersion != null ? ServerVersion.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (License != null ? License.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Token != null ? Token.GetHashCode() : 0);
                // The dictionary contributes its own GetHashCode, which for
                // Dictionary<TKey,TValue> depends on the reference, not the contents.
                hashCode = (hashCode * 397) ^ (AssemblyKeyByName != null ? AssemblyKeyByName.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as LoginResponse);
        }

        public bool Equals(LoginResponse other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // Version compares by value, but the dictionary goes through its own Equals. Two
            // Dictionary<TKey,TValue> instances with identical entries therefore count as unequal.
            return Equals(ServerVersion, other.ServerVersion) && string.Equals(License, other.License) && string.Equals(Token, other.Token) && Equals(AssemblyKeyByName, other.AssemblyKeyByName);
        }

        public LoginResponse Clone()
        {
            // The clone shares the same dictionary instance, so adding or removing keys through
            // one is visible through the other.
            return (LoginResponse) MemberwiseClone();
        }
    }
}
