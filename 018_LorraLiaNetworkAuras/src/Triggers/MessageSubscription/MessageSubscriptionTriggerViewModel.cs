using DynamicData;
using LorraLia.Blazor.Controls.EventViewer;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using TordaLor.Scaffolding;

namespace LorraLia.NetworkAuras.Triggers.MessageSubscription;

/// <summary>
/// Message-subscription trigger of the channel ChannelId names; matching and switching are those of
/// MessageSubscriptionTriggerBase.
/// </summary>
public sealed class MessageSubscriptionTriggerViewModel : MessageSubscriptionTriggerBase<MessageSubscriptionTriggerProperties>, IMessageSubscriptionTrigger
{
    private readonly SourceList<ChannelTextMessage> messages = new();

    public MessageSubscriptionTriggerViewModel()
    {
        messages.AddTo(Anchors);
        EventLogSource = new AuraEventDataSource().AddTo(Anchors);
    }

    [AuraProperty]
    public string ChannelId { get; set; }

    public AuraTextMessage LastAuraMessage => LastMessage;

    public IObservableList<ChannelTextMessage> Messages => messages;

    public IAuraEventDataSource EventLogSource { get; }

    protected override void VisitLoad(MessageSubscriptionTriggerProperties source)
    {
        ChannelId = source.ChannelId;
        base.VisitLoad(source);
    }

    protected override void VisitSave(MessageSubscriptionTriggerProperties target)
    {
        base.VisitSave(target);
        target.ChannelId = ChannelId;
    }
}
