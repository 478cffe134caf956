/*
 * Holds the fields of a login attempt (user, password hash, client version, IP, machine name,
 * environment text and an application instance Guid) and gives them value semantics. Every field
 * takes part in equality and hashing: strings compare ordinally and the Guid by value. ToString
 * prints the password hash as ***, so logging the object does not expose it.
 */
using System;
using System.Collections.Immutable;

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
            return $"{nameof(Username)}: {Username}, {nameof(PasswordHash)}: ***, {nameof(ClientVersion)}: {ClientVersion}, {nameof(UserIp)}: {UserIp}, {nameof(MachineName)}: {MachineName}, {nameof(EnvironmentInfo)}: {EnvironmentInfo}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}";
        }

        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked {
                // Multiplication binds tighter than XOR, so each string hash is multiplied by 397
                // once and the products are XORed together with the Guid's hash; null strings
                // count as 0, and unchecked allows wrap-around.
                return ((Username is not null ? Username.GetHashCode() : 0) * 397) ^ (PasswordHash is not null ? PasswordHash.GetHashCode() : 0) * 397 ^ (ClientVersion is not null ? ClientVersion.GetHashCode() : 0) * 397 ^ (UserIp is not null ? UserIp.GetHashCode() : 0) * 397 ^ (MachineName is not null ? MachineName.GetHashCode() : 0) * 397 ^ (EnvironmentInfo is not null ? EnvironmentInfo.GetHashCode() : 0) * 397 ^ ApplicationInstanceId.GetHashCode();
            }
        }

        public override bool Equals(object obj)
        {
            return obj is LoginRequest typedOther && Equals(typedOther);
        }

        /// <summary>
        /// Two requests that differ only in ApplicationInstanceId are unequal; an empty Guid
        /// matches only another empty Guid.
        /// </summary>
        public bool Equals(LoginRequest other)
        {
            return string.Equals(Username, other.Username, StringComparison.Ordinal) 
                   && string.Equals(PasswordHash, other.PasswordHash, StringComparison.Ordinal) 
                   && string.Equals(ClientVersion, other.ClientVersion, StringComparison.Ordinal) 
                   && string.Equals(UserIp, other.UserIp, StringComparison.Ordinal) 
                   && string.Equals(MachineName, other.MachineName, StringComparison.Ordinal) 
                   && string.Equals(EnvironmentInfo, other.EnvironmentInfo, StringComparison.Ordinal) 
                   && ApplicationInstanceId.Equals(other.ApplicationInstanceId);
        }
    }
}
