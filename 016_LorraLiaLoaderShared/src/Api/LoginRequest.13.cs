/*
 * Gathers what a client sends to log in: user name, password hash, client version, user IP,
 * machine name, environment text and the Guid of the running application instance. As in the other
 * request types, equality and hashing cover every property, ==/!= route through static
 * object.Equals, and Clone puts each value into a new instance. The six strings start null; the
 * Guid starts as Guid.Empty because it is a value type.
 */
using System;

namespace LorraLia.Loader.Shared.Api {
    public sealed class LoginRequest : IEquatable<LoginRequest>
    {
        public string Username { get; set; } = default!;
        
        public string PasswordHash { get; set; } = default!;
        
        public string ClientVersion { get; set; } = default!;
        
        public string UserIp { get; set; } = default!;

        public string MachineName { get; set; } = default!;

        public string EnvironmentInfo { get; set; } = default!;
        
        /// <summary>
        /// Never null, so the hash and Equals use it directly without a null test.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }

        public override string ToString()
        {
            // Only the password hash is masked to its length; the IP, machine name and environment
            // text are printed as they are.
            return $"{nameof(LoginRequest)}: {nameof(Username)}: {Username}, {nameof(PasswordHash)}: ({(PasswordHash != null ? $"Length: {PasswordHash.Length}" : "(null)")}), {nameof(ClientVersion)}: {ClientVersion}, {nameof(UserIp)}: {UserIp}, {nameof(MachineName)}: {MachineName}, {nameof(EnvironmentInfo)}: {EnvironmentInfo}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}";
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
                // Seven fields fold in declaration order, each step multiplying by 397 and XOR-ing
                // the next hash; unchecked lets the product wrap around on overflow rather than
                // throw.
                var hashCode = (Username != null ? Username.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (UserIp != null ? UserIp.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (MachineName != null ? MachineName.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (EnvironmentInfo != null ? EnvironmentInfo.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ ApplicationInstanceId.GetHashCode();
                return hashCode;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((LoginRequest)obj);
        }

        /// <inheritdoc />
        public bool Equals(LoginRequest other)
        {
            // Checks the seven fields in declaration order and stops at the first mismatch; a
            // request compared with itself returns true without reading any field.
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash) && string.Equals(ClientVersion, other.ClientVersion) && string.Equals(UserIp, other.UserIp) && string.Equals(MachineName, other.MachineName) && string.Equals(EnvironmentInfo, other.EnvironmentInfo) && ApplicationInstanceId.Equals(other.ApplicationInstanceId);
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
