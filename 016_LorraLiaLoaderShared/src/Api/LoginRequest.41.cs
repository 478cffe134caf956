/*
 * Holds the login fields a client sends (six strings plus an instance Guid) and defines equality
 * over all seven. Strings compare with ordinal string.Equals, where two null fields count as
 * equal. The Guid compares by value, so an unset ApplicationInstanceId (Guid.Empty) matches only
 * another unset one. GetHashCode combines the same seven fields, so equal instances always get
 * equal hashes.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginRequest : IEquatable<LoginRequest>
    {
        public string Username { get; set; }
        
        public string PasswordHash { get; set; }
        
        public string ClientVersion { get; set; }
        
        public string UserIp { get; set; }
        
        public string MachineName { get; set; }
        
        public string EnvironmentInfo { get; set; }
        
        public Guid ApplicationInstanceId { get; set; }

        public override string ToString()
        {
            return this.ToJson();
        }

        #region Equality

        public static bool operator != (LoginRequest left, LoginRequest right)
        {
            return !(left == right);
        }

        public static bool operator == (LoginRequest left, LoginRequest right)
        {
            return EqualityComparer<LoginRequest>.Default.Equals(left, right);
        }

        public override int GetHashCode()
        {
            // The fields combined here must stay a subset of those compared in Equals; a field
            // that is hashed but not compared would let two equal requests hash differently.
            return HashCode.Combine(Username, PasswordHash, ClientVersion, UserIp, MachineName, EnvironmentInfo, ApplicationInstanceId);
        }

        public override bool Equals(object obj)
        {
            return obj is LoginRequest other && Equals(other);
        }

        public bool Equals(LoginRequest other)
        {
            return string.Equals(Username, other.Username) &&
                   string.Equals(PasswordHash, other.PasswordHash) &&
            string.Equals(ClientVersion, other.ClientVersion) &&
                   string.Equals(UserIp, other.UserIp) &&
                   string.Equals(MachineName, other.MachineName) &&
                   string.Equals(EnvironmentInfo, other.EnvironmentInfo) && 
                   ApplicationInstanceId.Equals(other.ApplicationInstanceId);
        }
        #endregion
    }
}
