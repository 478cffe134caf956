/*
 * Adds trigger settings to aura properties and config versioning: ignored, minimized and inverted
 * flags, plus activation and deactivation timeouts.
 */
using System;
using TordaLor.Modularity;

namespace LorraLia.Shared.Triggers
{
    public interface IAuraTriggerProperties : 
        IAuraProperties,
        IPoeEyeConfigVersioned
    {
        bool IsIgnored { get; set; }
        
        bool IsMinimized { get; set; }
        
        bool IsInverted { get; set; }
        
        public TimeSpan ActivationTimeout { get; set; }
        public TimeSpan DeactivationTimeout { get; set; }
    }
}
