using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Login reply holding the server version, the license text, a session token and the assembly
    /// key map.
    /// </summary>
    public sealed class LoginResponse : IEquatable<LoginResponse>
    {
        public System.Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            // The token is masked; the license text is printed in full, and the map shows only its
            // type name.
            return $"{nameof(ServerVersion)}: {ServerVersion}, {nameof(License)}: {License}, {nameof(Token)}: ***, {nameof(AssemblyKeyByName)}: {AssemblyKeyByName}";
        }
        public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                var result = 0;
                result = (result * 397) ^ (ServerVersion != null ? ServerVersion.GetHashCode() : 0);
                result = (result * 397) ^ (License != null ? License.GetHashCode() : 0);
                result = (result * 397) ^ (Token != null ? Token.GetHashCode() : 0);
                // The map's hash is its reference hash, so two maps with equal contents hash
                // differently.
                result = (result * 397) ^ (AssemblyKeyByName != null ? AssemblyKeyByName.GetHashCode() : 0);
                return result;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((LoginResponse) obj);
        }

        public bool Equals(LoginResponse other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;

            return Equals(this.ServerVersion, other.ServerVersion) &&
                   string.Equals(this.License, other.License, StringComparison.Ordinal) &&
                   string.Equals(this.Token, other.Token, StringComparison.Ordinal) &&
                   Equals(this.AssemblyKeyByName, other.AssemblyKeyByName);
        }

        /// <summary>
        /// The map is shared rather than copied, so changing it through the clone changes the
        /// original too.
        /// </summary>
        public LoginResponse Clone()
        {
            return new LoginResponse
            {
                ServerVersion = this.ServerVersion,
                License = this.License,
                AssemblyKeyByName = this.AssemblyKeyByName,
                Token = this.Token,
            };
        }
    }
}
