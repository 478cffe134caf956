/*
 * Serializable settings record for a delay action, holding two TimeSpan values, a randomize flag
 * and a version.
 */
using System;

namespace LorraLia.DefaultAuras.Actions.Delay
{
    public sealed record DelayActionProperties : LorraLia.Shared.Actions.AuraActionPropertiesBase
    {
        public System.TimeSpan Delay { get; set; }

        public System.TimeSpan MaxDelay { get; set; }

        public bool RandomizeDelay { get; set; }

        /// <summary>
        /// Version overrides the base record's member with a plain settable property.
        /// </summary>
        public override int Version { get; set; }
    }
}
