/*
 * Bundles what a client sends when logging in: credentials, client version, address, machine name,
 * environment text and an instance Guid. Equality covers all seven properties and the hash
 * combines the same seven, so equal requests always hash alike and the type can key a dictionary
 * or set.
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
            // PasswordHash and EnvironmentInfo are left out of this text, while the other five
            // properties appear.
            return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}, {nameof(UserIp)}: {UserIp}, {nameof(MachineName)}: {MachineName}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}";
        }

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
            return HashCode.Combine(Username, PasswordHash, ClientVersion, UserIp, MachineName, EnvironmentInfo, ApplicationInstanceId);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is LoginRequest other && Equals(other);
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

            // Strings compare ordinally, with null equal to null, and the Guid compares by value,
            // so two requests built separately from the same data are equal.
            return Username == other.Username &&
                   PasswordHash == other.PasswordHash &&
                   ClientVersion == other.ClientVersion &&
                   UserIp == other.UserIp &&
                   MachineName == other.MachineName &&
                   EnvironmentInfo == other.EnvironmentInfo &&
                   ApplicationInstanceId.Equals(other.ApplicationInstanceId);
        }
    }
}
