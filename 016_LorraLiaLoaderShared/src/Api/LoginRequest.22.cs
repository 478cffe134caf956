using System;
using System.Collections.Generic;
using LorraLia.Loader.Shared.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login message. Equality and hashing cover every property, so two requests match only if all
    /// seven values are equal.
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
            // Only the first three characters of the password hash are logged, to keep the full
            // hash out of logs. Null or empty is printed as is.
            return
                $"[LoginRequest] Username: {Username}, ClientVer: {ClientVersion}, UserIp: {UserIp}, Machine name: {MachineName}, PasswordHash: {(!string.IsNullOrEmpty(PasswordHash) ? PasswordHash.Substring(0, Math.Min(3, PasswordHash.Length)) : PasswordHash)}, LocalClientGuid: {ApplicationInstanceId}";
        }

        public static bool operator !=(LoginRequest left, LoginRequest right) => !(left == right);

        /// <summary>
        /// Defers to Equals, which handles nulls on either side.
        /// </summary>
        public static bool operator ==(LoginRequest left, LoginRequest right) => EqualityComparer<LoginRequest>.Default.Equals(left, right);

        public override int GetHashCode()
        {
            unchecked
            {
                // A null string contributes 0. Each step multiplies by 397 and XORs in the next
                // field, so field order affects the hash. Keep it in step with Equals.
                var hashCode = Username?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (PasswordHash?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (ClientVersion?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (UserIp?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (MachineName?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (EnvironmentInfo?.GetHashCode() ?? 0);
                // The Guid is a value type and never null, so it needs no null check.
                hashCode = (hashCode * 397) ^ ApplicationInstanceId.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object other) => Equals(other as LoginRequest);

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

            return Username == other.Username && PasswordHash == other.PasswordHash && ClientVersion == other.ClientVersion && UserIp == other.UserIp && MachineName == other.MachineName && EnvironmentInfo == other.EnvironmentInfo && ApplicationInstanceId.Equals(other.ApplicationInstanceId);
        }

        /// <summary>
        /// A shallow copy. All members are strings or a Guid, so the copy shares no mutable state.
        /// </summary>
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
