/*
 * Latest play-sound action settings; it inherits every V2 property and changes only how the record
 * is displayed.
 */
using System;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Serializing;
using LorraLia.Shared.Actions;
using Newtonsoft.Json;

namespace LorraLia.DefaultAuras.Actions.PlaySound;

public sealed record PlaySoundActionProperties : PlaySoundActionPropertiesV2, IEquatable<PlaySoundActionProperties>
{
    public override string ToString()
    {
        // Within three seconds of the last start, humanized elapsed time follows the name; a null
        // Notification yields null.
        return DateTime.Now - LastStartedAt < TimeSpan.FromSeconds(3) 
            ? $"{Notification?.Name} {SString.HumanizeDuration(DateTime.Now - LastStartedAt)}" 
            : Notification?.Name;
    }
}
