/*
 * Mutable holder for a channel text message: username, content, timestamp, latency and channel id.
 */
using System;
using TordaLor.Scaffolding;

namespace LorraLia.NetworkAuras.Triggers.MessageSubscription;

public sealed class ChannelTextMessage : DisposableReactiveObject
{
    public string Username { get; set; }
    public string Content { get; set; }
    public DateTime Timestamp { get; set; }
    public TimeSpan Latency { get; set; }
    public string ChannelId { get; set; }
}
