using System;
using System.Collections.Generic;
using LorraLia.Loader.Shared.Scaffolding;

namespace LorraLia.Loader.Shared.Api
{
    /// <summary>
    /// Session reply with the server version, license text, token and a name-to-key map.
    /// </summary>
    public sealed class SessionResponse : IEquatable<SessionResponse>
    {
        public Version ServerVersion { get; set; }

        public string License { get; set; }

        public string Token { get; set; }

        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            // Only the token length is printed, so the token itself stays out of logs. A null
            // token prints 0.
            return $"ServerVersion: {ServerVersion}, License: {License}, Token Size: {Token?.Length ?? 0}";
        }

        public static bool operator !=(SessionResponse left, SessionResponse right) => !(left == right);

        public static bool operator ==(SessionResponse left, SessionResponse right) => EqualityComparer<SessionResponse>.Default.Equals(left, right);

        public override int GetHashCode()
        {
            unchecked
            {
                // A null field contributes 0. The dictionary adds its reference hash, consistent
                // with the reference comparison in Equals.
                var hashCode = ServerVersion?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (License?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Token?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (AssemblyKeyByName?.GetHashCode() ?? 0);
                return hashCode;
            }
        }

        public override bool Equals(object other) => Equals(other as SessionResponse);

        public bool Equals(SessionResponse other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The Version operator == compares values and handles null on either side. The
            // dictionary is compared by reference.
            return ServerVersion == other.ServerVersion && License == other.License && Token == other.Token && AssemblyKeyByName == other.AssemblyKeyByName;
        }

        /// <summary>
        /// The dictionary reference is shared, so changes to the map show up in both the original
        /// and the clone.
        /// </summary>
        public SessionResponse Clone()
        {
            return new SessionResponse
            {
                ServerVersion = ServerVersion,
                License = License,
                Token = Token,
                AssemblyKeyByName = AssemblyKeyByName
            };
        }
    }
}
