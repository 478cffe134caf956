/*
 * Stores an optional fixed value for a trigger plus a schema version. It is compared and hashed on
 * those two members and printed as a bracketed block.
 */
using System;
using System.Text;
using LorraLia.Shared.Triggers;

namespace LorraLia.DefaultAuras.Triggers.Default
{
    public sealed record DefaultTriggerProperties : AuraTriggerPropertiesBase, IEquatable<DefaultTriggerProperties>
    {
        public bool? TriggerValue { get; set; }

        public override int Version { get; set; } = 1;

        public override string ToString()
        {
            return new StringBuilder()
                .AppendLine($"[DefaultTriggerProperties v{Version}]")
                .AppendLine($"Value: {TriggerValue}")
                .AppendLine($"[/DefaultTriggerProperties v{Version}]")
                .ToString();
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null value hashes to 0, false to 0 and true to 1. With Version 1 the results
                // are therefore 1 for null, 1 for false and 396 for true.
                var hashCode = TriggerValue.GetHashCode();
                hashCode = (hashCode * 397) ^ Version;
                return hashCode;
            }
        }

        public bool Equals(DefaultTriggerProperties other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return TriggerValue == other.TriggerValue && Version == other.Version;
        }
    }
}
