/*
 * Older play-sound action settings that name the sound with a plain string and carry the WAV bytes
 * inline, not through a resource reference.
 */
using System;
using TordaLor;
using TordaLor.Serializing;
using LorraLia.Shared.Actions;
using Newtonsoft.Json;

namespace LorraLia.DefaultAuras.Actions.PlaySound;

// ReSharper disable once InconsistentNaming
public sealed record PlaySoundActionPropertiesV1 : AuraActionPropertiesBase, IEquatable<PlaySoundActionPropertiesV1>
{
    public string Notification { get; set; }

    /// <summary>
    /// Written to JSON through CompressedDataConverter rather than as a plain byte array.
    /// </summary>
    [JsonConverter(typeof(CompressedDataConverter))]
    public byte[] NotificationWav { get; set; }

    public bool PlayInBackground { get; set; }
    
    /// <summary>
    /// Defaults to 1 when not set.
    /// </summary>
    public float Volume { get; set; } = 1;

    public override int Version { get; set; } = SwitchActionsVersion.ActionsOverhaulVersion;

    public override string ToString()
    {
        return DateTime.Now - LastStartedAt < TimeSpan.FromSeconds(3) 
            ? $"{Notification} {SString.HumanizeDuration(DateTime.Now - LastStartedAt)}" 
            : Notification;
    }
}
