/*
 * Bundles the fields of a login: credentials, client version, caller IP, machine name, environment
 * text and an instance Guid. Equality and hashing cover all seven.
 */
using System;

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
            // PasswordHash, EnvironmentInfo and ApplicationInstanceId are left out, so the hash
            // and environment details stay out of logs.
            return $"License validation request ({nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(UserIp)}: {UserIp}, {nameof(MachineName)}: {MachineName})";
        }

        public static bool operator !=(LoginRequest left, LoginRequest right) => !(left == right);

        public static bool operator ==(LoginRequest left, LoginRequest right) => left is null ? right is null : left.Equals(right);

        /// <summary>
        /// HashCode.Combine takes at most eight values, so adding two more fields here would need a
        /// HashCode instance with Add calls.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Username, PasswordHash, ClientVersion, UserIp, MachineName, EnvironmentInfo, ApplicationInstanceId);

        public override bool Equals(object obj) => Equals(obj as LoginRequest);

        public bool Equals(LoginRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Username == other.Username &&
                   PasswordHash == other.PasswordHash &&
                   ClientVersion == other.ClientVersion &&
                   UserIp == other.UserIp &&
                   MachineName == other.MachineName &&
                   EnvironmentInfo == other.EnvironmentInfo &&
                   ApplicationInstanceId == other.ApplicationInstanceId;
        }

        public LoginRequest Clone()
        {
            return (LoginRequest) MemberwiseClone();
        }
    }
}
