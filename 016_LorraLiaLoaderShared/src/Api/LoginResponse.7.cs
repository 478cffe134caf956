/*
 * Carries the server's version, a license string, a token and a map from assembly name to key.
 * Equality and hashing depend on ServerVersion only, so responses with different tokens or
 * licenses compare equal when their versions match.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginResponse : IEquatable<LoginResponse>
    {
        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        #region Equality

        public override string ToString()
        {
            return $"License(Version: {ServerVersion}, ServerVersion: {ServerVersion})";
        }

        public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !(left == right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            return object.Equals(left, right);
        }

        public override int GetHashCode()
        {
            return ServerVersion != null ? ServerVersion.GetHashCode() : 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LoginResponse);
        }

        public bool Equals(LoginResponse other)
        {
            if (ReferenceEquals(null, other))
                return false;
            // With Version arguments this binds to object.Equals(object, object), which handles
            // nulls and then uses Version's value equality, so two separate 1.2 instances are
            // equal.
            return string.Equals(ServerVersion, other.ServerVersion);
        }

        public LoginResponse Clone()
        {
            // AssemblyKeyByName is assigned by reference, so the clone and the source share one
            // dictionary, and edits through either are seen by both.
            return new LoginResponse()
            {
                ServerVersion = ServerVersion,
                License = License,
                Token = Token,
                AssemblyKeyByName = AssemblyKeyByName,
            };
        }
        #endregion 
    }
}
