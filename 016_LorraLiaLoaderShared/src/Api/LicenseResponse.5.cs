/*
 * Holds a server version, license text, token and a name-to-key map as a value object. Equality
 * compares the version and both strings by value and the map with SetEquals. Clone shares the
 * immutable Version and strings but passes the map to a new EditableDictionary, so the clone does
 * not hold the original's dictionary object.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api {
    public sealed class LicenseResponse : IEquatable<LicenseResponse>
    {
        public Version ServerVersion { get; set; } = default!;
        
        public string License { get; set; } = default!;
        
        public string Token { get; set; } = default!;
        
        /// <summary>
        /// Unlike the string properties this one starts as a new EditableDictionary rather than
        /// null, though a caller may still set it to null.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; } = new EditableDictionary<string, string>();
        
        public override string ToString()
        {
            // License and Token appear only as lengths; the map appears through its own ToString
            // followed by its count, 0 when the map is null.
            return $"{nameof(LicenseResponse)}: {nameof(ServerVersion)}: {ServerVersion}, {nameof(License)}: ({(License != null ? $"Length: {License.Length}" : "(null)")}), {nameof(Token)}: ({(Token != null ? $"Length: {Token.Length}" : "(null)")}), {nameof(AssemblyKeyByName)}: {AssemblyKeyByName} (Count: {AssemblyKeyByName?.Count ?? 0})";
        }

        public static bool operator !=(LicenseResponse left, LicenseResponse right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LicenseResponse left, LicenseResponse right)
        {
            return Equals(left, right);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (ServerVersion != null ? ServerVersion.GetHashCode() : 0);
                hashCode =(hashCode*397) ^ (License != null ? License.GetHashCode() : 0);
                hashCode =(hashCode*397) ^ (Token != null ? Token.GetHashCode() : 0);
                hashCode =(hashCode*397) ^ (AssemblyKeyByName != null ? AssemblyKeyByName.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <inheritdoc />
        public override bool Equals(object? obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((LicenseResponse)obj);
        }

        /// <inheritdoc />
        public bool Equals(LicenseResponse? other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // ServerVersion goes through static object.Equals, so two null versions match; Version
            // compares components, e.g. 1.2 against 1.2.0 is unequal because the missing build
            // number is kept as -1.
            return Equals(ServerVersion, other.ServerVersion) && string.Equals(License, other.License) && string.Equals(Token, other.Token) && AssemblyKeyByName.SetEquals(other.AssemblyKeyByName);
        }
        
        public LicenseResponse Clone()
        {
            return new LicenseResponse
            {
                ServerVersion = ServerVersion,
                License = License,
                Token = Token,
                AssemblyKeyByName = new EditableDictionary<string, string>(AssemblyKeyByName)
            };
        }
    }
}
