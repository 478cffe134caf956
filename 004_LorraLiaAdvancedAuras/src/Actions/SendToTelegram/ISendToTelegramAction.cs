/*
 * Settings contract for an aura action that sends text, and optionally a screenshot, through
 * Telegram using a token, chat id and proxy.
 */
using LorraLia.Shared.Actions;
using LorraLia.Shared.Services;
using Telegram.Bot.Types.Enums;

namespace LorraLia.AdvancedAuras.Actions.SendToTelegram;

public interface ISendToTelegramAction : IAuraAction
{
    WindowMatchExpression TargetWindow { get; set; }
    string Text { get; set; }
    bool AttachScreenshot { get; set; }
    string Token { get; set; }
    string ChatId { get; set; }
    string Proxy { get; set; }
    /// <summary>
    /// Telegram.Bot's formatting mode applied to Text.
    /// </summary>
    ParseMode ParseMode { get; set; }
}
