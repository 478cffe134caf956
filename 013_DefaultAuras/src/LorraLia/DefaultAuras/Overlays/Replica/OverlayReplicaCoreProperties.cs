/*
 * Overlay properties for a replica aura: a window match expression and a source region, along with
 * the base overlay colour and visibility. Equality checks all of these plus Version. The hash
 * covers only the window match and the source region, which is enough because equal instances
 * share both.
 */
#nullable enable
using System;
using DynamicData;
using LorraLia.Controls.Overlay.Models;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using Newtonsoft.Json;
using PropertyChanged;

namespace LorraLia.DefaultAuras.Overlays.Replica;

[AddINotifyPropertyChangedInterface]
[PublicAPI]
public sealed record OverlayReplicaCoreProperties : AuraOverlayPropertiesBase, IEquatable<OverlayReplicaCoreProperties>
{
    public WindowMatchExpression WindowMatch { get; set; }
    
    public ComplexPositionProperties SourceRegionProperties { get; set; }
    
    /// <summary>
    /// Default schema version for new instances; Version takes part in Equals, so instances with
    /// different versions never compare equal.
    /// </summary>
    public override int Version { get; set; } = 20230516;

    public override string ToString()
    {
        return $"{nameof(WindowMatch)}: {WindowMatch}, " +
               $"{nameof(SourceRegionProperties)}: {SourceRegionProperties}, " +
               $"{nameof(BackgroundColor)}: {BackgroundColor}";
    }

    public override int GetHashCode()
    {
        // HashCode.Combine accepts null members, so an unset WindowMatch or SourceRegionProperties
        // still hashes without throwing.
        return HashCode.Combine(WindowMatch, SourceRegionProperties);
    }

    public bool Equals(OverlayReplicaCoreProperties? other)
    {
        if (ReferenceEquals(null, other))
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Compares WindowMatch and SourceRegionProperties through the static object.Equals, so either
        // may still be unset.
        return object.Equals(WindowMatch, other.WindowMatch)
               && object.Equals(SourceRegionProperties, other.SourceRegionProperties)
               && BackgroundColor.Equals(other.BackgroundColor)
               && Visibility == other.Visibility
               && Version == other.Version;
    }
}
