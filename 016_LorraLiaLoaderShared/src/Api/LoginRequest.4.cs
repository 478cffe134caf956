/*
 * Login payload holding the user's name and password hash, client version, IP, machine name,
 * environment text and an instance Guid. Equality compares all seven members, GetHashCode folds in
 * the same seven, and Clone copies each one. A member added to one of these must be added to the
 * other two, or equal objects could hash differently and copies would lose data.
 */
using System;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginRequest : IEquatable<LoginRequest>
    {
        public string Username { get; set; } = "";

        public string PasswordHash { get; set; } = "";

        public string ClientVersion { get; set; } = "";

        public string UserIp { get; set; } = "";

        public string MachineName { get; set; } = "";

        public string EnvironmentInfo { get; set; } = "";

        public Guid ApplicationInstanceId { get; set; } = new Guid();

        public static bool operator !=(LoginRequest left, LoginRequest right) => !Equals(left, right);

        public static bool operator ==(LoginRequest left, LoginRequest right) => Equals(left, right);

        /// <summary>
        /// Adds the members in the same order Equals checks them; HashCode is seeded per process,
        /// so the result must not be stored or sent between processes.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new HashCode();
            hash.Add(Username);
            hash.Add(PasswordHash);
            hash.Add(ClientVersion);
            hash.Add(UserIp);
            hash.Add(MachineName);
            hash.Add(EnvironmentInfo);
            hash.Add(ApplicationInstanceId);
            return hash.ToHashCode();
        }

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is LoginRequest other && Equals(other);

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

            // Strings compare ordinally and the Guid by value, so two requests built separately
            // with the same Guid and texts are equal.
            return Username == other.Username &&
                   PasswordHash == other.PasswordHash &&
                   ClientVersion == other.ClientVersion &&
                   UserIp == other.UserIp &&
                   MachineName == other.MachineName &&
                   EnvironmentInfo == other.EnvironmentInfo &&
                   ApplicationInstanceId.Equals(other.ApplicationInstanceId);
        }

        /// <summary>
        /// A shallow copy is enough here: strings are immutable and Guid is a value type.
        /// </summary>
        public LoginRequest Clone()
        {
            var result = new LoginRequest
            {
                Username = Username,
                PasswordHash = PasswordHash,
                ClientVersion = ClientVersion,
                UserIp = UserIp,
                MachineName = MachineName,
                EnvironmentInfo = EnvironmentInfo,
                ApplicationInstanceId = ApplicationInstanceId
            };
            return result;
        }
    }
}
