/*
 * Concrete timer trigger settings that add no members to the V2 record; they reuse its two periods
 * and its version 1, and restate its text form, hash and equality.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace LorraLia.DefaultAuras.Triggers.Timer
{
    public sealed record TimerTriggerProperties : TimerTriggerPropertiesV2, IEquatable<TimerTriggerProperties>
    {
        public override string ToString()
        {
            return $"[TimerTriggerProperties Version {Version}, ActivationPeriod: {ActivationPeriod}, DeactivationPeriod: {DeactivationPeriod}]";
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(ActivationPeriod, DeactivationPeriod);
        }

        public bool Equals(TimerTriggerProperties other)
        {
            // Calls the V2 comparison, which checks only the two periods.
            return base.Equals(other);
        }
    }
}
