/*
 * Bundles what a client sends to log in: credentials, client version, network and machine details,
 * and a per-instance Guid. Identity is Username alone, so two logins by one user from different
 * machines or instances are equal and hash alike. Clone copies every field, and the Guid, a value
 * type, is copied outright.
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

        #region Equality

        public override string ToString()
        {
            return $"License(Username: {Username})";
        }

        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return object.Equals(left, right);
        }

        public override int GetHashCode()
        {
            return Username != null ? Username.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LoginRequest);
        }

        public bool Equals(LoginRequest other)
        {
            if (ReferenceEquals(null, other))
                return false;
            // MachineName, UserIp, ApplicationInstanceId and the other fields play no part, so
            // deduplicating with a set keeps one request per user name.
            return string.Equals(Username, other.Username);
        }

        public LoginRequest Clone()
        {
            return new LoginRequest()
            {
                Username = Username,
                PasswordHash = PasswordHash,
                ClientVersion = ClientVersion,
                UserIp = UserIp,
                MachineName = MachineName,
                EnvironmentInfo = EnvironmentInfo,
                ApplicationInstanceId = ApplicationInstanceId,
            };
        }
        #endregion 
    }
}
