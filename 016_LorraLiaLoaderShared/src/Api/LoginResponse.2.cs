/*
 * Login reply holding the server Version, a license string, a token and a name-to-key string map.
 * Equality treats the map as an unordered set of pairs, and Clone gives the copy its own
 * dictionary while sharing the other members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Grpc.Core.Logging;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LoginResponse : IEquatable<LoginResponse>
    {
        public Version ServerVersion { get; set; } = new Version();

        public string License { get; set; } = "";

        public string Token { get; set; } = "";

        public static bool operator !=(LoginResponse left, LoginResponse right) => !Equals(left, right);

        public static bool operator ==(LoginResponse left, LoginResponse right) => Equals(left, right);

        /// <summary>
        /// Only the map's entry count enters the hash, which stays consistent with Equals because
        /// equal maps always have equal counts; a null map contributes null.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(ServerVersion, License, Token, AssemblyKeyByName?.Count);

        public override bool Equals(object obj) => ReferenceEquals(this, obj) || obj is LoginResponse other && Equals(other);

        public bool Equals(LoginResponse other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equal counts plus no pair of this map missing from the other mean identical
            // contents, since keys are unique: {a:1,b:2} equals {b:2,a:1} but not {a:1,b:3}.
            return Equals(ServerVersion, other.ServerVersion) &&
                   License == other.License &&
                   Token == other.Token &&
                   (ReferenceEquals(AssemblyKeyByName, other.AssemblyKeyByName) ||
                    AssemblyKeyByName != null && other.AssemblyKeyByName != null &&
                    AssemblyKeyByName.Count == other.AssemblyKeyByName.Count &&
                    !AssemblyKeyByName.Except(other.AssemblyKeyByName).Any());
        }
        
        public LoginResponse Clone()
        {
            var result = new LoginResponse
            {
                ServerVersion = ServerVersion,
                License = License,
                Token = Token,
                AssemblyKeyByName = new Dictionary<string, string>(AssemblyKeyByName)
            };
            return result;
        }

        public IDictionary<string, string> AssemblyKeyByName { get; set; } = new Dictionary<string, string>();
    }
}
