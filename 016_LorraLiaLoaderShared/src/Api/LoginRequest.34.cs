/*
 * Bundles what a client sends to log in: username, password hash, client version, address, machine
 * name, environment text and a per-instance Guid. Equality and hashing cover all seven fields, so
 * two requests that differ only in ApplicationInstanceId are unequal. ToString leaves out
 * PasswordHash and EnvironmentInfo. Clone is shallow, but every field is either an immutable
 * string or a Guid struct.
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
        /// Guid is a struct, so an unset value is Guid.Empty rather than null, and it needs no null
        /// check in GetHashCode or Equals.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }

        public override string ToString()
        {
            return $@"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(UserIp)}: {UserIp}, {nameof(MachineName)}: {MachineName}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}";
        }

        #region Equality

        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each field is folded in as result*397 xor its hash, with nulls giving 0 and
                // overflow wrapping under unchecked. Any field added to Equals must be folded in
                // here too, so that equal requests keep equal hashes.
                var result = Username != null ? Username.GetHashCode() : 0;
                result = (result * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                result = (result * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                result = (result * 397) ^ (UserIp != null ? UserIp.GetHashCode() : 0);
                result = (result * 397) ^ (MachineName != null ? MachineName.GetHashCode() : 0);
                result = (result * 397) ^ (EnvironmentInfo != null ? EnvironmentInfo.GetHashCode() : 0);
                result = (result * 397) ^ ApplicationInstanceId.GetHashCode();
                return result;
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

            return obj.GetType() == GetType() && Equals((LoginRequest)obj);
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

            // The ordinal string comparisons stop at the first field that differs, and a null
            // field matches only null.
            return string.Equals(Username, other.Username) && string.Equals(PasswordHash, other.PasswordHash)
                                                           && string.Equals(ClientVersion, other.ClientVersion)
                                                           && string.Equals(UserIp, other.UserIp)
                                                           && string.Equals(MachineName, other.MachineName)
                                                           && string.Equals(EnvironmentInfo, other.EnvironmentInfo)
                                                           && Guid.Equals(ApplicationInstanceId, other.ApplicationInstanceId);
        }

        #endregion
        
        public LoginRequest Clone()
        {
            return (LoginRequest)MemberwiseClone();
        }
    }
}
