/*
 * Carries the data returned by an activation: server version, license text, an optional token and
 * a name-to-key map. Equality covers all four values, and copying is shallow.
 */
using System;
using System.Collections.Generic;

namespace LorraLia.Loader.Shared.Api
{
    public sealed class ActivationResult : IEquatable<ActivationResult>
    {
        public Version ServerVersion { get; set; }
        
        public string License { get; set; }
        
        public string Token { get; set; }
        
        public IDictionary<string, string> AssemblyKeyByName { get; set; }

        public override string ToString()
        {
            // Reports only whether Token is set, so its value stays out of logs. For a Dictionary,
            // the map prints as its type name, not its entries.
            return $"Server Response ({nameof(ServerVersion)}: {ServerVersion}, {nameof(License)}: {License}, {nameof(Token)}: {(string.IsNullOrEmpty(Token) ? "none" : "present")}, {nameof(AssemblyKeyByName)}: {AssemblyKeyByName})";
        }

        public static bool operator !=(ActivationResult left, ActivationResult right) => !(left == right);

        public static bool operator ==(ActivationResult left, ActivationResult right) => left is null ? right is null : left.Equals(right);

        public override int GetHashCode() => HashCode.Combine(ServerVersion, License, Token, AssemblyKeyByName);

        public override bool Equals(object obj) => Equals(obj as ActivationResult);

        public bool Equals(ActivationResult other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The map is compared with its own Equals, which for Dictionary<string,string> is
            // reference identity. So two dictionaries with equal contents do not match.
            return EqualityComparer<Version>.Default.Equals(ServerVersion, other.ServerVersion) &&
                   License == other.License &&
                   Token == other.Token &&
                   EqualityComparer<IDictionary<string, string>>.Default.Equals(AssemblyKeyByName, other.AssemblyKeyByName);
        }

        public ActivationResult Clone()
        {
            // Shallow copy: the clone shares the same Version and dictionary instances with the
            // original.
            return (ActivationResult) MemberwiseClone();
        }
    }
}
