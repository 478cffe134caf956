/*
 * A versioned settings record for a time period with Min and Max bounds and a Randomize flag; its
 * version starts at 1.
 */
using System;
using TordaLor;
using TordaLor.Modularity;

namespace LorraLia.Shared.Model
{
    public sealed record TimePeriodProperties : IPoeEyeConfigVersioned
    {
        public TimeSpan Min { get; set; }

        public TimeSpan Max { get; set; }

        public bool Randomize { get; set; }
        
        public int Version { get; set; } = 1;
    }
}
