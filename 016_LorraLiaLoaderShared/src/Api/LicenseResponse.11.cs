/*
 * Bundles a server version, license text, token and a map from assembly names to keys. Equality
 * and hashing use only ServerVersion and the map, so License and Token never affect comparison or
 * hash placement.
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
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // License and Token are left out of the text. The dictionary prints as its own
            // ToString gives, not as its entries.
            return $@"{nameof(LicenseResponse)} {{ {nameof(ServerVersion)} = {ServerVersion}, {nameof(AssemblyKeyByName)} = {AssemblyKeyByName} }}";
        }

        public static bool operator !=(LicenseResponse left, LicenseResponse right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LicenseResponse left, LicenseResponse right)
        {
            return Equals(left, right);
        }
        
        public override int GetHashCode()
        {
            unchecked
            {
                // The map contributes its own GetHashCode, consistent with the Equals call that
                // compares it in the typed Equals.
                return ((ServerVersion != null ? ServerVersion.GetHashCode() : 0) * 397) ^ (AssemblyKeyByName != null ? AssemblyKeyByName.GetHashCode() : 0);
            }
        }
        
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((LicenseResponse) obj);
        }
        
        public bool Equals(LicenseResponse other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // object.Equals(a, b) handles nulls and then defers to the instance's Equals. Version
            // compares by its components, while the dictionary is compared by whatever Equals its
            // runtime type provides.
            return Equals(ServerVersion, other.ServerVersion) && Equals(AssemblyKeyByName, other.AssemblyKeyByName);
        }
        
        public LicenseResponse Clone()
        {
            // Shallow copy: the clone holds the same dictionary instance, so adding or removing
            // entries through either object is seen by both.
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
