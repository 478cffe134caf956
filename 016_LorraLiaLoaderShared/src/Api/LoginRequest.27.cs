/*
 * Describes one login attempt: user name, password hash, client version, IP address, machine name,
 * environment text and an application instance id. Unlike the smaller messages beside it, equality
 * and hashing take in every property. ToString prints everything except PasswordHash.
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
        /// A Guid value, so it is never null; an unset one is Guid.Empty.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // PasswordHash is omitted, so logging a request does not expose it.
            return $@"{nameof(LoginRequest)} {{ {nameof(Username)} = {Username}, {nameof(ClientVersion)} = {ClientVersion}, {nameof(UserIp)} = {UserIp}, {nameof(MachineName)} = {MachineName}, {nameof(EnvironmentInfo)} = {EnvironmentInfo}, {nameof(ApplicationInstanceId)} = {ApplicationInstanceId} }}";
        }

        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return Equals(left, right);
        }
        
        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // Folds the seven fields in declaration order. Each step multiplies the running
                // value by 397 and XORs in the next field's hash, using 0 for null. Because of
                // this, swapping two fields' values usually changes the result.
                var hashCode = (Username != null ? Username.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (UserIp != null ? UserIp.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (MachineName != null ? MachineName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (EnvironmentInfo != null ? EnvironmentInfo.GetHashCode() : 0);
                // No null check is needed here because Guid is a struct.
                hashCode = (hashCode * 397) ^ ApplicationInstanceId.GetHashCode();
                return hashCode;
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((LoginRequest) obj);
        }
        
        public bool Equals(LoginRequest other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Stops at the first differing field. It checks the same seven fields the hash uses,
            // so equal requests always get equal hashes.
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash) && string.Equals(ClientVersion, other.ClientVersion) && string.Equals(UserIp, other.UserIp) && string.Equals(MachineName, other.MachineName) && string.Equals(EnvironmentInfo, other.EnvironmentInfo) && ApplicationInstanceId.Equals(other.ApplicationInstanceId);
        }

        public LoginRequest Clone()
        {
            // Guid is a value type and strings are immutable, so neither side can change the other
            // through this copy.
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
