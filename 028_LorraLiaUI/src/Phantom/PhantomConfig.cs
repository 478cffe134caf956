/*
 * Stores the settings of a phantom instance as a versioned config record, enabled by default.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TordaLor.Modularity;
using SixLabors.ImageSharp;

namespace LorraLia.UI.Phantom;

public sealed record PhantomConfig : IPoeEyeConfigVersioned, IEquatable<PhantomConfig>
{
    public bool IsEnabled { get; set; } = true;

    public string CloneId { get; set; }

    public string OriginalApplicationPath { get; set; }

    public int Version { get; set; }

    public override string ToString()
    {
        return $"{nameof(IsEnabled)}: {IsEnabled}, " +
               $"{nameof(CloneId)}: {CloneId}, ";
    }

    /// <summary>
    /// Hashing and equality both use IsEnabled, CloneId and Version and leave out
    /// OriginalApplicationPath, so two configs that differ only in that path compare equal.
    /// </summary>
    public override int GetHashCode()
    {
        unchecked
        {
            var hashCode = new HashCode();
            hashCode.Add(IsEnabled);
            hashCode.Add(CloneId);
            hashCode.Add(Version);
            return hashCode.ToHashCode();
        }
    }

    public bool Equals(PhantomConfig other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return !ReferenceEquals(null, other) &&
               IsEnabled == other.IsEnabled &&
               Equals(CloneId, other.CloneId) &&
               Version == other.Version;
    }
}
