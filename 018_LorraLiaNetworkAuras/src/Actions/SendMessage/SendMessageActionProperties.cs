/*
 * Settings record for an action that sends Text to channel ChannelId.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using LorraLia.Shared.Actions;
using TordaLor.Scaffolding;

namespace LorraLia.NetworkAuras.Actions.SendMessage;

public sealed record SendMessageActionProperties : AuraActionPropertiesBase
{
    /// <summary>
    /// DataMember names set the serialized keys separately from property names.
    /// </summary>
    [DataMember(Name = "Text")]
    public string Text { get; set; }
    [DataMember(Name = "ChannelId")]
    public string ChannelId { get; set; }
    public override int Version { get; set; }
}
