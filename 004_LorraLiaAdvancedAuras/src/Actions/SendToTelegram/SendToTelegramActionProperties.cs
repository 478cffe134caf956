/*
 * Settings record for an aura action that posts Text to a Telegram chat, holding the bot token,
 * chat id, proxy, parse mode, a target window and a screenshot flag.
 */
using System;
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;

namespace LorraLia.AdvancedAuras.Actions.SendToTelegram;

public sealed record SendToTelegramActionProperties : AuraActionPropertiesBase, IEquatable<SendToTelegramActionProperties>
{
    public string Text { get; set; }
    
    public string Token { get; set; }
    
    public string ChatId { get; set; }
    
    public string Proxy { get; set; }
    
    public string ParseMode { get; set; }
    
    public WindowMatchExpression TargetWindow { get; set; }
    
    public bool AttachScreenshot { get; set; }

    /// <summary>
    /// Version is overridable in the base record and is re-declared here as a settable
    /// auto-property.
    /// </summary>
    public override int Version { get; set; }

    /// <summary>
    /// Prints each property as "Name: value" and ends with the base record's own text.
    /// </summary>
    public override string ToString()
    {
        return $"Text: {Text}, Token: {Token}, ChatId: {ChatId}, Proxy: {Proxy}, " +
               $"ParseMode: {ParseMode}, " +
               $"Target Window: {TargetWindow}, " +
               $"AttachScreenshot: {AttachScreenshot}, " +
               $"{base.ToString()}";
    }
}
