/*
 * Trigger settings record adding an inversion flag and activation and deactivation timeouts to the
 * shared aura properties.
 */
using System;

namespace LorraLia.Shared
{
    public abstract record AuraTriggerPropertiesBase : AuraPropertiesBase, IAuraTriggerProperties
    {
        public bool IsInverted { get; set; }

        public TimeSpan ActivationTimeout { get; set; }
        
        public TimeSpan DeactivationTimeout { get; set; }
    }
}
