/*
 * Holds the server's answer to a login: its version, license text, token and a map from name to
 * key. Equality also compares the map entry by entry through DictionaryEquals, while the hash code
 * skips the map; every hashed field is also compared, so equal responses still share a hash.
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

        public override string ToString()
        {
            return $"{nameof(ServerVersion)}: {ServerVersion}";
        }

        public static bool operator !=(LoginResponse left, LoginResponse right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LoginResponse left, LoginResponse right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(ServerVersion, License, Token);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is LoginResponse other && Equals(other);
        }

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

            // The static object.Equals tolerates a null ServerVersion on either side and otherwise
            // uses Version's value equality.
            return Equals(ServerVersion, other.ServerVersion) &&
                   License == other.License &&
                   Token == other.Token &&
                   DictionaryEquals(AssemblyKeyByName, other.AssemblyKeyByName);
        }

        /// <summary>
        /// Two maps match when they are the same reference (including both null), or when they have
        /// equal counts and every left key is found in right with the same value. For example,
        /// {a:1} against {a:2} fails on the value check.
        /// </summary>
        private static bool DictionaryEquals(IDictionary<string, string> left, IDictionary<string, string> right)
        {
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (left == null || right == null || left.Count != right.Count)
            {
                return false;
            }

            foreach (var pair in left)
            {
                if (!right.TryGetValue(pair.Key, out var value) || value != pair.Value)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
