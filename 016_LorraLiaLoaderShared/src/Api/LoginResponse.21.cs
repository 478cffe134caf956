using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login reply carrying the server version, the license text, the token and the per-module
    /// assembly keys.
    /// </summary>
    public sealed class LoginResponse : IEquatable<LoginResponse>
    {
        public System.Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }

        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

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
                var hashCode = ServerVersion != null ? ServerVersion.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (License != null ? License.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Token != null ? Token.GetHashCode() : 0);
                // The dictionary contributes its reference hash, not a hash of its contents.
                hashCode = (hashCode * 397) ^ (AssemblyKeyByName != null ? AssemblyKeyByName.GetHashCode() : 0);
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is LoginResponse other && Equals(other);
        }

        public bool Equals(LoginResponse other)
        {
            // AssemblyKeyByName is compared with object.Equals, which for a dictionary means the
            // same instance. Two responses with equal but separate dictionaries are therefore
            // unequal.
            return other != null &&
                   Equals(ServerVersion, other.ServerVersion) &&
                   Equals(License, other.License) &&
                   Equals(Token, other.Token) &&
                   Equals(AssemblyKeyByName, other.AssemblyKeyByName);
        }

        /// <summary>
        /// The copy shares the same AssemblyKeyByName instance, so changing its entries through
        /// either object shows up in both.
        /// </summary>
        public LoginResponse Clone() => new LoginResponse
        {
            ServerVersion = ServerVersion,
            License = License,
            Token = Token,
            AssemblyKeyByName = AssemblyKeyByName
        };
    }
}
