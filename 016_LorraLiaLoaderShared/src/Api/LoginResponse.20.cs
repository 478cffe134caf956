/*
 * Holds what a login returns: a server Version, a license string, a token and a name-to-key
 * dictionary. Equality and hashing cover ServerVersion, License and Token only, so two responses
 * that differ just in AssemblyKeyByName compare equal and hash alike.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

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
            return this.ToJson();
        }

        #region Equality

        public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            return EqualityComparer<LoginResponse>.Default.Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(ServerVersion, License, Token);
        }

        public override bool Equals(object obj)
        {
            return obj is LoginResponse other && Equals(other);
        }

        public bool Equals(LoginResponse other)
        {
            // The static object.Equals is null-safe and then calls Version.Equals, which compares
            // component by component. So 1.2 equals another 1.2 but not 1.2.0, whose build part is
            // 0 instead of undefined.
            return Equals(ServerVersion, other.ServerVersion) && string.Equals(License, other.License) && string.Equals(Token, other.Token);
        }

        #endregion
    }
}
