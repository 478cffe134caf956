using System;
using Google.Protobuf;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login payload with value equality over all fields, including the password hash.
    /// </summary>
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
            // The password hash is masked so it does not reach logs through ToString.
            return $"{nameof(Username)}: {Username}, {nameof(PasswordHash)}: ***, {nameof(ClientVersion)}: {ClientVersion}, {nameof(UserIp)}: {UserIp}, {nameof(MachineName)}: {MachineName}, {nameof(EnvironmentInfo)}: {EnvironmentInfo}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}";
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
            // Overflow from the multiply is expected and wraps; unchecked keeps it from throwing
            // in checked builds.
            unchecked
            {
                var result = 0;
                result = (result * 397) ^ (Username != null ? Username.GetHashCode() : 0);
                result = (result * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                result = (result * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                result = (result * 397) ^ (UserIp != null ? UserIp.GetHashCode() : 0);
                result = (result * 397) ^ (MachineName != null ? MachineName.GetHashCode() : 0);
                result = (result * 397) ^ (EnvironmentInfo != null ? EnvironmentInfo.GetHashCode() : 0);
                result = (result * 397) ^ ApplicationInstanceId.GetHashCode();
                return result;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so subclasses never compare equal to the base.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((LoginRequest) obj);
        }

        public bool Equals(LoginRequest other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            return string.Equals(this.Username, other.Username, StringComparison.Ordinal) &&
                   string.Equals(this.PasswordHash, other.PasswordHash, StringComparison.Ordinal) &&
                   string.Equals(this.ClientVersion, other.ClientVersion, StringComparison.Ordinal) &&
                   string.Equals(this.UserIp, other.UserIp, StringComparison.Ordinal) &&
                   string.Equals(this.MachineName, other.MachineName, StringComparison.Ordinal) &&
                   string.Equals(this.EnvironmentInfo, other.EnvironmentInfo, StringComparison.Ordinal) &&
                   Equals(this.ApplicationInstanceId, other.ApplicationInstanceId);
        }

        /// <summary>
        /// A shallow copy; strings and the Guid are immutable, so the clone shares no mutable
        /// state.
        /// </summary>
        public LoginRequest Clone()
        {
            return new LoginRequest
            {
                Username = this.Username,
                PasswordHash = this.PasswordHash,
                ClientVersion = this.ClientVersion,
                UserIp = this.UserIp,
                MachineName = this.MachineName,
                EnvironmentInfo = this.EnvironmentInfo,
                ApplicationInstanceId = this.ApplicationInstanceId,
            };
        }
    }
}
