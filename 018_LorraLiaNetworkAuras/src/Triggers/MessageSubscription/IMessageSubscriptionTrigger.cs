/*
 * Describes an aura trigger bound to a channel identifier, with separate switchable text
 * evaluators for activation and deactivation, an observable list of channel messages, the last
 * message and an event log source.
 */
using DynamicData;
using LorraLia.Blazor.Controls.EventViewer;
using LorraLia.Shared.Triggers;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using TordaLor.UI.Evaluators;

namespace LorraLia.NetworkAuras.Triggers.MessageSubscription;

public interface IMessageSubscriptionTrigger : IAuraTrigger
{
    string ChannelId { get; set; }

    ISwitchableTextEvaluatorViewModel ActivationTextEvaluator { get; }
    ISwitchableTextEvaluatorViewModel DeactivationTextEvaluator { get; }
    AuraTextMessage LastAuraMessage { get; }
    IObservableList<ChannelTextMessage> Messages { get; }

    IAuraEventDataSource EventLogSource { get; }
    bool DeactivateAutomatically { get; set; }
}
