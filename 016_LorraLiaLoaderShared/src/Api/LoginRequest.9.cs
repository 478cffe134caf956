/*
 * Login request carrying credentials plus client details: version, IP, machine name, environment
 * info and an application instance Guid. Only Username and PasswordHash take part in equality and
 * hashing, so two logins with the same credentials from different machines or instances compare
 * equal. Clone copies every property, including the ones equality ignores.
 */
using System;
using System.Diagnostics;
using TordaLor.Converters;

namespace LorraLia.Loader.Shared.Api
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class LoginRequest : IEquatable<LoginRequest>
    {
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        public string ClientVersion { get; set; }
        
        public string UserIp { get; set; }
        
        public string MachineName { get; set; }
        
        public string EnvironmentInfo { get; set; }

        /// <summary>
        /// Guid is a struct, so an unset value is Guid.Empty rather than null.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }

        public override string ToString()
        {
            return Json.Stringify(this);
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
            unchecked
            {
                // Same 397 multiply-and-XOR scheme over the two credential fields; unchecked
                // allows wraparound, and null fields contribute 0.
                return ((Username != null ? Username.GetHashCode() : 0) * 397) ^
                       (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as LoginRequest);
        }

        public bool Equals(LoginRequest other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Ordinal, case-sensitive comparison; the client detail properties are ignored here,
            // matching GetHashCode.
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash);
        }

        public LoginRequest Clone()
        {
            return new LoginRequest
            {
                Username = Username,
                PasswordHash = PasswordHash,
                ClientVersion = ClientVersion,
                UserIp = UserIp,
                MachineName = MachineName,
                EnvironmentInfo = EnvironmentInfo,
                ApplicationInstanceId = ApplicationInstanceId
            };
        }
    }
}
