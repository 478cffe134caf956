/*
 * Login payload bundling username, password hash, client version, IP, machine name, environment
 * text and an instance Guid, with equality over all seven values. It serializes through
 * Format.CreateJsonContract, routes == and != to Equals, and clones shallowly.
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
        /// <summary>
        /// Guid is a value type, so an unset instance id is Guid.Empty rather than null and needs
        /// no null check in hashing or equality.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }

        public override string ToString()
        {
            return Format.CreateJsonContract(this);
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
                // Fields fold in declaration order: each step multiplies the running hash by 397
                // and xors in the next field's hash, with null strings contributing 0. Reordering
                // the lines changes the values but keeps the hash consistent with Equals.
                var hashCode = Username != null ? Username.GetHashCode() : 0;
                hashCode = (hashCode * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (UserIp != null ? UserIp.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (MachineName != null ? MachineName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (EnvironmentInfo != null ? EnvironmentInfo.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ApplicationInstanceId.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as LoginRequest);
        }

        public bool Equals(LoginRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            // All seven values must match, and the chain stops at the first differing field.
            // String comparisons are ordinal.
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash) && string.Equals(ClientVersion, other.ClientVersion) && string.Equals(UserIp, other.UserIp) && string.Equals(MachineName, other.MachineName) && string.Equals(EnvironmentInfo, other.EnvironmentInfo) && ApplicationInstanceId.Equals(other.ApplicationInstanceId);
        }

        public LoginRequest Clone()
        {
            return (LoginRequest) MemberwiseClone();
        }
    }
}
