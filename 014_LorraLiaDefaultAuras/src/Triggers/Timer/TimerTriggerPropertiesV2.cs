/*
 * Defines two timer settings records, each defaulting to one second per period. V2 has activation
 * and deactivation periods at version 1, and V1 has only an activation period at version 0. Each
 * record builds its own text form, hash and equality from its periods, and reports the runtime
 * type as its EqualityContract.
 */
using System;
using System.Text;
using LorraLia.Shared.Triggers;
using JetBrains.Annotations;
using JsonKnownTypes;
using Newtonsoft.Json;
using PropertyChanged;

namespace LorraLia.DefaultAuras.Triggers.Timer
{
    public record TimerTriggerPropertiesV2 : AuraTriggerPropertiesBase, IEquatable<TimerTriggerPropertiesV2>
    {
        protected override Type EqualityContract => GetType();

        public TimeSpan ActivationPeriod { get; set; } = TimeSpan.FromSeconds(1);

        public TimeSpan DeactivationPeriod { get; set; } = TimeSpan.FromSeconds(1);

        public override int Version { get; set; } = 1;

        public override string ToString()
        {
            return $"[TimerTriggerProperties Version: {Version}, ActivationPeriod: {ActivationPeriod}, DeactivationPeriod: {DeactivationPeriod}]";
        }

        /// <summary>
        /// Appends the periods after the base members; when the base reports false, this returns
        /// false without writing them.
        /// </summary>
        protected override bool PrintMembers(StringBuilder builder)
        {
            if (!base.PrintMembers(builder))
            {
                return false;
            }

            builder.Append($"ActivationPeriod={ActivationPeriod}, DeactivationPeriod={DeactivationPeriod}");
            return true;
        }

        public override int GetHashCode()
        {
            // Combines both periods, which are the same fields Equals compares, so two instances
            // at 1 s / 1 s get the same hash.
            return HashCode.Combine(ActivationPeriod, DeactivationPeriod);
        }

        public virtual bool Equals(TimerTriggerPropertiesV2 other)
        {
            // Virtual so TimerTriggerProperties can reuse it through base.Equals; a null other
            // gives false.
            return other is not null && ActivationPeriod == other.ActivationPeriod && DeactivationPeriod == other.DeactivationPeriod;
        }
    }
    
    public record TimerTriggerPropertiesV1 : AuraTriggerPropertiesBase, IEquatable<TimerTriggerPropertiesV1>
    {
        protected override Type EqualityContract => GetType();

        public TimeSpan ActivationPeriod { get; set; } = TimeSpan.FromSeconds(1);

        public override int Version { get; set; } = 0;

        public override string ToString()
        {
            return $"[TimerTriggerProperties Version: {Version}, ActivationPeriod: {ActivationPeriod}]";
        }

        protected override bool PrintMembers(StringBuilder builder)
        {
            if (!base.PrintMembers(builder))
            {
                return false;
            }

            builder.Append($"ActivationPeriod={ActivationPeriod}");
            return true;
        }

        public override int GetHashCode()
        {
            // Hashes the single period that Equals compares.
            return ActivationPeriod.GetHashCode();
        }

        public virtual bool Equals(TimerTriggerPropertiesV1 other)
        {
            // Compares only ActivationPeriod; a null other gives false.
            return other is not null && ActivationPeriod == other.ActivationPeriod;
        }
    }
}
