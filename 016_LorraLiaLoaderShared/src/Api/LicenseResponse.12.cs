/*
 * Carries a server version, license text, token and a name-to-key map of assemblies. Equality,
 * hashing and ToString cover only the first three.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LicenseResponse : IEquatable<LicenseResponse>
    {
        public Version ServerVersion { get; set; }
        
        public string License { get; set; }

        public string Token { get; set; }
        
        /// <summary>
        /// Left out of Equals and GetHashCode, so two responses that differ only in this map
        /// compare equal.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            return $"{nameof(ServerVersion)}: {ServerVersion}, {nameof(License)}: {License}, {nameof(Token)}: {Token}";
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
            return HashCode.Combine(ServerVersion, License, Token);
        }

        public override bool Equals(object obj)
        {
            return obj is LicenseResponse other && Equals(other);
        }

        public bool Equals(LicenseResponse other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // The static object.Equals call handles a null ServerVersion on either side before
            // comparing the versions by value.
            return Equals(ServerVersion, other.ServerVersion) && License == other.License && Token == other.Token;
        }
    }
}
