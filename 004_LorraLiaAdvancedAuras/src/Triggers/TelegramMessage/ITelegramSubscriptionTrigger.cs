/*
 * Contract for an aura trigger that can be enabled or disabled, holds Telegram connection
 * settings, and exposes separate switchable text evaluators for activation and deactivation.
 */
using DynamicData;
using LorraLia.Blazor.Controls.EventViewer;
using LorraLia.Shared.Triggers;
using TordaLor.Common;
using TordaLor.UI.Evaluators;
using Telegram.Bot.Types;

namespace LorraLia.AdvancedAuras.Triggers.TelegramMessage;

public interface ITelegramSubscriptionTrigger : IAuraTrigger, IEnablementController
{
    string Token { get; set; }
    
    string ChatId { get; set; }
    
    string Proxy { get; set; }
    
    ISwitchableTextEvaluatorViewModel ActivationTextEvaluator { get; }
    
    ISwitchableTextEvaluatorViewModel DeactivationTextEvaluator { get; }
    
    AuraTextMessage LastAuraMessage { get; }
    
    /// <summary>
    /// Observable DynamicData list of Telegram.Bot messages, so views can react to its changes.
    /// </summary>
    IObservableList<Message> Messages { get; }

    IAuraEventDataSource EventLogSource { get; }
    
    bool DeactivateAutomatically { get; set; }
}
