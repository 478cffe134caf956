/*
 * Play-sound settings that point at the sound through a BinaryResourceRef. The record is left
 * unsealed so that PlaySoundActionProperties can extend it.
 */
using System;
using TordaLor.Modularity;
using TordaLor.Serializing;
using LorraLia.Shared.Actions;
using TordaLor;

namespace LorraLia.DefaultAuras.Actions.PlaySound;

public record PlaySoundActionPropertiesV2 : AuraActionPropertiesBase, IEquatable<PlaySoundActionPropertiesV2>
{
    public BinaryResourceRef Notification { get; set; }

    public bool PlayInBackground { get; set; }
    
    public float Volume { get; set; } = 1;

    public override int Version { get; set; } = SwitchActionsVersion.ActionsOverhaulVersion;

    public override string ToString()
    {
        // Shows the resource name, plus humanized time since LastStartedAt while that is under
        // three seconds. A placeholder text stands in when no notification is set.
        return DateTime.Now - LastStartedAt < TimeSpan.FromSeconds(3) 
            ? $"{Notification?.Name ?? "Notification is not set"} {SString.HumanizeDuration(DateTime.Now - LastStartedAt)}" 
            : Notification?.Name ?? "Notification is not set";
    }
}
