using System;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Value equality over all seven fields, so two requests from different sends compare equal
    /// when every field matches.
    /// </summary>
    public sealed class LoginRequest : IEquatable<LoginRequest> {
        /// <summary>Login</summary>
        public string Username { get; set; }

        public string PasswordHash { get; set; }

        /// <summary>Version of client</summary>
        public string ClientVersion { get; set; }

        public string UserIp { get; set; }

        /// <summary>Machine name</summary>
        public string MachineName { get; set; }

        public string EnvironmentInfo { get; set; }

        /// <summary>Id of client application</summary>
        public Guid ApplicationInstanceId { get; set; }

        public static bool operator !=(LoginRequest left, LoginRequest right) {
            // Defined through == so the two operators can never disagree.
            return !(left == right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right) {
            // Two nulls are equal by reference; a null left side yields false through the
            // null-conditional.
            return ReferenceEquals(left, right) || left?.Equals(right) == true;
        }

        /// <summary>
        /// Provides hash code based on IEquatable&lt;A&gt; interface
        /// </summary>
        public override int GetHashCode() {
            // XOR of field hashes is order-insensitive, so swapping two fields with equal strings
            // gives the same hash. Null and empty strings are both skipped, matching Equals only
            // loosely: null and empty hash alike but compare unequal.
            int hash = 1;
            if (!string.IsNullOrEmpty(Username)) hash ^= Username.GetHashCode();
            if (!string.IsNullOrEmpty(PasswordHash)) hash ^= PasswordHash.GetHashCode();
            if (!string.IsNullOrEmpty(ClientVersion)) hash ^= ClientVersion.GetHashCode();
            if (!string.IsNullOrEmpty(UserIp)) hash ^= UserIp.GetHashCode();
            if (!string.IsNullOrEmpty(MachineName)) hash ^= MachineName.GetHashCode();
            if (!string.IsNullOrEmpty(EnvironmentInfo)) hash ^= EnvironmentInfo.GetHashCode();
            // Guid.Empty contributes nothing, the same as an unset Guid.
            if (ApplicationInstanceId != Guid.Empty) hash ^= ApplicationInstanceId.GetHashCode();
            return hash;
        }

        /// <summary>
        /// Checks equality of this object with another one of the same type
        /// using IEquatable&lt;A&gt; interface
        /// </summary>
        public override bool Equals(object other) {
            return Equals(other as LoginRequest);
        }

        /// <summary>
        /// Checks equality of this object with another one of the same type
        /// using IEquatable&lt;A&gt; interface
        /// </summary>
        public bool Equals(LoginRequest other) {
            // Null check comes first so the field comparisons below never dereference null.
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            // String == compares ordinally and treats two nulls as equal.
            return Username == other.Username
                && PasswordHash == other.PasswordHash
                && ClientVersion == other.ClientVersion
                && UserIp == other.UserIp
                && MachineName == other.MachineName
                && EnvironmentInfo == other.EnvironmentInfo
                && ApplicationInstanceId == other.ApplicationInstanceId;
        }
    }
}
