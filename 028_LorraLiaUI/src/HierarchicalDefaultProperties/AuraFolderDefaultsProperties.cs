/*
 * Holds the default properties for an aura folder: enabled and load-on-startup flags plus a list
 * of variables, with hand-written hashing and equality.
 */
using System;
using System.Linq;
using LorraLia.Shared.Model;

namespace LorraLia.UI.HierarchicalDefaultProperties;

public sealed record AuraFolderDefaultsProperties : AuraPropertiesBase, IEquatable<AuraFolderDefaultsProperties>
{
    public bool Enabled { get; set; }

    public bool LoadOnStartup { get; set; }

    public AuraVariable[] Variables { get; set; } = new AuraVariable[0];

    public override int Version { get; set; }

    public override string ToString()
    {
        return $"{nameof(Variables)}: {string.Join(", ", Variables.Select(x => $"{x}"))}";
    }

    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = new HashCode();
            hashCode.Add(Enabled);
            hashCode.Add(LoadOnStartup);
            // A null array hashes like an empty one. Variables are added in order, so the same
            // variables in another order usually hash differently.
            foreach (var variable in Variables ?? Array.Empty<AuraVariable>())
            {
                hashCode.Add(variable);
            }
            return hashCode.ToHashCode();
        }
    }

    public bool Equals(AuraFolderDefaultsProperties other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Equality compares Variables element by element in order, then Version, then whatever the
        // base record compares.
        return !ReferenceEquals(null, other) &&
               Variables.SequenceEqual(other.Variables) &&
               Version == other.Version &&
               base.Equals(other);
    }
}
