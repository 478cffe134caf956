/*
 * Settings record for a trigger that subscribes to Telegram messages, adding bot token, chat id
 * and proxy to the shared message-subscription base.
 */
using System;
using LorraLia.Shared.Triggers;

namespace LorraLia.AdvancedAuras.Triggers.TelegramMessage;

public sealed record TelegramSubscriptionTriggerProperties : MessageSubscriptionTriggerPropertiesBase, IEquatable<TelegramSubscriptionTriggerProperties>
{
    public string Token { get; set; }
    
    public string ChatId { get; set; }
    
    public string Proxy { get; set; }

    public override int Version { get; set; }

    /// <summary>
    /// Does not call base.ToString; prints the inherited ActivationText as Filter, plus the runtime
    /// type and Version.
    /// </summary>
    public override string ToString()
    {
        return 
            $"Filter: {ActivationText}, Token: {Token}, ChatId: {ChatId}, " +
            $"Proxy: {Proxy}, this: {GetType()}, version: {Version}";
    }
}
