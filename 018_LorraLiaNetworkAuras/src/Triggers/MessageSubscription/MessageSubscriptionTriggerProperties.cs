/*
 * Settings record for a message-subscription trigger, extending its base with a ChannelId.
 */
using System;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using LorraLia.Shared.Triggers;
using TordaLor.Scaffolding;

namespace LorraLia.NetworkAuras.Triggers.MessageSubscription;

public sealed record MessageSubscriptionTriggerProperties : MessageSubscriptionTriggerPropertiesBase
{
    /// <summary>
    /// Stored under the fixed serialized key ChannelId.
    /// </summary>
    [DataMember(Name = "ChannelId")]
    public string ChannelId { get; set; }
    public override int Version { get; set; }
}
