/*
 * Describes a login attempt: credentials, client version, and details of the calling machine and
 * application instance. Equality and hashing use only the user name, password hash and client
 * version.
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
        /// Like UserIp, MachineName and EnvironmentInfo, this is not part of equality. Two requests
        /// from different machines with the same user, hash and version are therefore equal.
        /// </summary>
        public Guid ApplicationInstanceId { get; set; }

        public override string ToString()
        {
            // Prints only the user name and client version, keeping the password hash and machine
            // details out of the text.
            return $"{nameof(Username)}: {Username}, {nameof(ClientVersion)}: {ClientVersion}";
        }

        public static bool operator !=(LoginRequest left, LoginRequest right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginRequest left, LoginRequest right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Username, PasswordHash, ClientVersion);
        }

        public override bool Equals(object obj)
        {
            return obj is LoginRequest other && Equals(other);
        }

        public bool Equals(LoginRequest other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return Username == other.Username && PasswordHash == other.PasswordHash && ClientVersion == other.ClientVersion;
        }
    }
}
