/*
 * Record holding a volume-level trigger's settings: audio device, target window, audio source type
 * and minimum level, plus an overridden Version.
 */
using System;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Audio.Models;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.AdvancedAuras.Triggers.VolumeLevel;

public sealed record VolumeLevelTriggerProperties : AuraTriggerPropertiesBase
{
    public MMDeviceId DeviceId { get; set; }

    public WindowMatchExpression TargetWindow { get; set; }

    public AudioSourceType AudioSourceType { get; set; }

    /// <summary>
    /// No range is enforced here; any float is accepted.
    /// </summary>
    public float MinTargetLevel { get; set; }

    public override int Version { get; set; }
}
