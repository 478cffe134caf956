/*
 * Holds the list of lifecycle event names a trigger reacts to, at version 0, with a readable dump
 * and equality over that list.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using LorraLia.Shared.Triggers;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Triggers.Lifecycle
{
    public sealed record LifecycleTriggerProperties : AuraTriggerPropertiesBase, IEquatable<LifecycleTriggerProperties>
    {
        public string[] EventNames { get; set; } = Array.Empty<string>();

        public override int Version { get; set; } = 0;

        public override string ToString()
        {
            return $"[LifecycleTriggerProperties Version: {Version}, Events: {EventNames.JoinStrings(", ")}]";
        }

        public override int GetHashCode()
        {
            // Both the hash and Equals go through the array's own object methods, so they agree
            // with each other; a null array hashes to 0.
            return EventNames?.GetHashCode() ?? 0;
        }

        public bool Equals(LifecycleTriggerProperties other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return Equals(EventNames, other.EventNames);
        }
    }
}
