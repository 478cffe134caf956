/*
 * Response carrying the server version, a license string, a token and a map from names to keys.
 * Equality checks ServerVersion, License and Token, while the hash covers only License and Token;
 * that still holds the rule that equal objects hash alike. AssemblyKeyByName takes no part in
 * equality or hashing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using TordaLor.Converters;

namespace LorraLia.Loader.Shared.Api
{
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class LicenseResponse : IEquatable<LicenseResponse>
    {
        public Version ServerVersion { get; set; }

        public string License { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Starts as an empty dictionary so entries can be added without a null check, unless a
        /// caller sets it to null.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; } = new Dictionary<string, string>();

        public override string ToString()
        {
            return Json.Stringify(this);
        }

        public static bool operator !=(LicenseResponse left, LicenseResponse right)
        {
            return !(left == right);
        }

        public static bool operator ==(LicenseResponse left, LicenseResponse right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((License != null ? License.GetHashCode() : 0) * 397) ^ (Token != null ? Token.GetHashCode() : 0);
            }
        }

        public override bool Equals(object other)
        {
            return Equals(other as LicenseResponse);
        }

        public bool Equals(LicenseResponse other)
        {
            if (ReferenceEquals(null, other))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // The static object.Equals counts two null versions as equal and compares non-null
            // ones by value.
            return Equals(ServerVersion, other.ServerVersion) && string.Equals(License, other.License) && string.Equals(Token, other.Token);
        }

        /// <summary>
        /// The clone shares the same AssemblyKeyByName dictionary, so adding an entry through the
        /// clone also shows in the original.
        /// </summary>
        public LicenseResponse Clone()
        {
            return new LicenseResponse
            {
                ServerVersion = ServerVersion,
                License = License,
                Token = Token,
                AssemblyKeyByName = AssemblyKeyByName
            };
        }
    }
}
