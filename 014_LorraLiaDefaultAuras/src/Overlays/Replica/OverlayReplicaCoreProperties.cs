/*
 * Describes a replica overlay by which window to match and which region of it to take, plus a
 * schema version. Equality, hashing and the bracketed text form all use these three members. Both
 * settings start as fresh default objects, so a newly built instance holds no null for them.
 */
using System;
using System.Text;
using LorraLia.Shared.Model;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;

namespace LorraLia.DefaultAuras.Overlays.Replica
{
    public sealed record OverlayReplicaCoreProperties : AuraOverlayPropertiesBase, IEquatable<OverlayReplicaCoreProperties>
    {
        public override int Version { get; set; } = 1;

        public WindowMatchExpression WindowMatch { get; set; } = new WindowMatchExpression();

        public ComplexPositionProperties SourceRegionProperties { get; set; } = new ComplexPositionProperties();

        public override string ToString()
        {
            return new StringBuilder()
                .AppendLine($"[OverlayReplicaCoreProperties v{Version}]")
                .AppendLine($"WindowMatch: {WindowMatch}")
                .AppendLine($"SourceRegion: {SourceRegionProperties}")
                .AppendLine($"[/OverlayReplicaCoreProperties v{Version}]")
                .ToString();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Calls GetHashCode on both settings without a null check, so assigning null to
                // either makes hashing throw. Equals tolerates nulls through the static
                // object.Equals.
                var hashCode = WindowMatch.GetHashCode();
                hashCode = (hashCode * 397) ^ SourceRegionProperties.GetHashCode();
                hashCode = (hashCode * 397) ^ Version;
                return hashCode;
            }
        }

        public bool Equals(OverlayReplicaCoreProperties other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(WindowMatch, other.WindowMatch) && Equals(SourceRegionProperties, other.SourceRegionProperties) && Version == other.Version;
        }
    }
}
