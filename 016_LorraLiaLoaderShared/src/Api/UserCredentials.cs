/*
 * Username and password-hash pair with value equality over both strings and a copy method.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Grpc.Core.Logging;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class UserCredentials : IEquatable<UserCredentials>
    {
        public string Username { get; set; } = "";

        public string PasswordHash { get; set; } = "";

        public static bool operator !=(UserCredentials left, UserCredentials right) => !Equals(left, right);

        public static bool operator ==(UserCredentials left, UserCredentials right) => Equals(left, right);

        /// <summary>
        /// Combines the same two fields Equals compares, so equal credentials always hash equal;
        /// the seed is per process, so hashes don't carry across runs.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(Username, PasswordHash);

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is UserCredentials other && Equals(other);

        public bool Equals(UserCredentials other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Both must match ordinally; the same name with a different hash is unequal.
            return Username == other.Username &&
                   PasswordHash == other.PasswordHash;
        }

        /// <summary>
        /// The copy is unaffected by later property changes on this object.
        /// </summary>
        public UserCredentials Clone()
        {
            var result = new UserCredentials
            {
                Username = Username,
                PasswordHash = PasswordHash
            };
            return result;
        }
    }
}
