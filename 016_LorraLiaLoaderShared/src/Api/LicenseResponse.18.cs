/*
 * Carries a license reply: a server version, license and token strings, and a map from assembly
 * name to key. Equality and hashing cover all four members plus the fixed type, with the map
 * compared as one object rather than by its entries. Clone builds the copy through a constructor
 * that takes the instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed partial class LicenseResponse : IEquatable<LicenseResponse>
    {
        private Type EqualityContract
        {
            get { return typeof(LicenseResponse); }
        }

        public Version ServerVersion { get; set; }
        public string License { get; set; }
        public string Token { get; set; }
        /// <summary>
        /// Null is allowed here, since both Equals and GetHashCode accept a null map.
        /// </summary>
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public static bool operator !=(LicenseResponse left, LicenseResponse right)
        {
            return !(left == right);
        }

        public static bool operator ==(LicenseResponse left, LicenseResponse right)
        {
            if ((object)left == right)
            {
                return true;
            }
            return (object)left != null && left.Equals(right);
        }

        public override int GetHashCode()
        {
            // The map's hash comes from its own GetHashCode. For Dictionary<TKey,TValue> that hash
            // is identity-based, so it follows the instance, not the contents.
            return (((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<Version>.Default.GetHashCode(ServerVersion)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(License)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Token)) * -1521134295 + EqualityComparer<IDictionary<string, string>>.Default.GetHashCode(AssemblyKeyByName);
        }

        public override bool Equals(object p)
        {
            return Equals(p as LicenseResponse);
        }

        public bool Equals(LicenseResponse p)
        {
            if ((object)this == p)
            {
                return true;
            }
            if ((object)p == null)
            {
                return false;
            }
            if (EqualityContract == p.EqualityContract && EqualityComparer<Version>.Default.Equals(ServerVersion, p.ServerVersion) && EqualityComparer<string>.Default.Equals(License, p.License) && EqualityComparer<string>.Default.Equals(Token, p.Token))
            {
                // The default comparer calls the map's Equals, which for Dictionary<TKey,TValue>
                // is reference equality. Two responses with separate maps holding the same pairs
                // therefore compare unequal.
                return EqualityComparer<IDictionary<string, string>>.Default.Equals(AssemblyKeyByName, p.AssemblyKeyByName);
            }
            return false;
        }

        public LicenseResponse Clone()
        {
            return new LicenseResponse(this);
        }

        public LicenseResponse()
        {
        }
    }
}
