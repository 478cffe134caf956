/*
 * Carries what a license activation returns: the server version, the license text, a token and a
 * map of assembly keys by name. It provides value equality, a text form and a shallow copy.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class LicenseActivationResult : IEquatable<LicenseActivationResult>
    {
        public Version ServerVersion { get; set; }

        public string License { get; set; }
        
        public string Token { get; set; }
        
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            // Token and AssemblyKeyByName are kept out of the text form.
            return $"{nameof(ServerVersion)}: {ServerVersion}, {nameof(License)}: {License}";
        }

        public static bool operator !=(LicenseActivationResult left, LicenseActivationResult right)
        {
            return !Equals(left, right);
        }

        public static bool operator ==(LicenseActivationResult left, LicenseActivationResult right)
        {
            return Equals(left, right);
        }

        public override int GetHashCode()
        {
            // A constant hash stays consistent with Equals, since the compared fields can change
            // after the object is placed in a set.
            return 0;
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || obj is LicenseActivationResult other && Equals(other);
        }

        public bool Equals(LicenseActivationResult other)
        {
            // Only ServerVersion and License decide equality, so results with different tokens or
            // key maps compare equal. object.Equals lets either version be null.
            return true
                   && Equals(ServerVersion, other.ServerVersion)
                   && License == other.License;
        }

        public LicenseActivationResult Clone()
        {
            // The copy shares the same AssemblyKeyByName dictionary, so adding or removing a key
            // through one is seen by the other.
            return (LicenseActivationResult)MemberwiseClone();
        }
    }
}
