/*
 * Holds the server's answer to a login: server version, license text, token and a name-to-key
 * dictionary, with value-style equality and hashing over all four. Version is compared with its
 * own value equality, the strings ordinally, and the dictionary through its own Equals and
 * GetHashCode.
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
            return $"{nameof(ServerVersion)}: {ServerVersion}, {nameof(License)}: {License}, {nameof(Token)}: {Token}, {nameof(AssemblyKeyByName)}: {AssemblyKeyByName}";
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
            unchecked {
                return ((ServerVersion is not null ? ServerVersion.GetHashCode() : 0) * 397) ^ (License is not null ? License.GetHashCode() : 0) * 397 ^ (Token is not null ? Token.GetHashCode() : 0) * 397 ^ (AssemblyKeyByName is not null ? AssemblyKeyByName.GetHashCode() : 0);
            }
        }

        public override bool Equals(object obj)
        {
            return obj is LoginResponse typedOther && Equals(typedOther);
        }

        public bool Equals(LoginResponse other)
        {
            // For a Dictionary<string,string>, Equals is reference equality, so two responses
            // holding separately built dictionaries with identical entries are unequal; hashing
            // uses the same instance identity, so it agrees with this method.
            return Equals(ServerVersion, other.ServerVersion) 
                   && string.Equals(License, other.License, StringComparison.Ordinal) 
                   && string.Equals(Token, other.Token, StringComparison.Ordinal) 
                   && Equals(AssemblyKeyByName, other.AssemblyKeyByName);
        }
    }
}
