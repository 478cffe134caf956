using System;
using Newtonsoft.Json;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Value-equal login message. Two requests are equal only when every field matches,
    /// ApplicationInstanceId included.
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
        
        /// <summary>
        /// Serializes every property to JSON, PasswordHash included.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Goes through the static object.Equals, so two nulls compare equal, and a null against a
        /// non-null compares unequal.
        /// </summary>
        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Combines the fields with the multiplier 397, treating a null string as 0. unchecked lets
        /// the multiplication wrap instead of throwing on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (Username != null ? Username.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (PasswordHash != null ? PasswordHash.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (ClientVersion != null ? ClientVersion.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (UserIp != null ? UserIp.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (MachineName != null ? MachineName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (EnvironmentInfo != null ? EnvironmentInfo.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ ApplicationInstanceId.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a LoginRequest, null included, compares unequal.
            return ReferenceEquals(this, obj) || obj is LoginRequest other && Equals(other);
        }

        public bool Equals(LoginRequest other)
        {
            // String comparison is ordinal and case-sensitive, so usernames that differ only in
            // case count as different.
            return other != null &&
                   Username == other.Username &&
                   PasswordHash == other.PasswordHash &&
                   ClientVersion == other.ClientVersion &&
                   UserIp == other.UserIp &&
                   MachineName == other.MachineName &&
                   EnvironmentInfo == other.EnvironmentInfo &&
                   ApplicationInstanceId == other.ApplicationInstanceId;
        }

        /// <summary>
        /// A field-by-field copy. All fields are immutable strings or a Guid value, so the copy
        /// shares no mutable state with the original.
        /// </summary>
        public LoginRequest Clone() => new LoginRequest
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
