using System;
using System.Reactive.Linq;
using DynamicData;
using LorraLia.Blazor.Controls.EventViewer;
using LorraLia.NetworkAuras.Services;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using ReactiveUI;
using TordaLor.Scaffolding;

namespace LorraLia.NetworkAuras.Triggers.MessageSubscription;

/// <summary>
/// Message-subscription trigger of the channel ChannelId names; matching and switching are those of
/// MessageSubscriptionTriggerBase. Each message of the channel (from the message service) is kept in Messages
/// and handed to that matching.
/// </summary>
public sealed class MessageSubscriptionTriggerViewModel : MessageSubscriptionTriggerBase<MessageSubscriptionTriggerProperties>, IMessageSubscriptionTrigger
{
    private readonly SourceList<ChannelTextMessage> messages = new();

    public MessageSubscriptionTriggerViewModel(IMessageService messageService)
    {
        messages.AddTo(Anchors);
        EventLogSource = new AuraEventDataSource().AddTo(Anchors);

        this.WhenAnyValue(x => x.ChannelId)
            .Select(x => string.IsNullOrEmpty(x)
                ? Observable.Empty<ChannelTextMessage>()
                : messageService.GetOrAdd(x).SubscribeToChannel().Select(message => new ChannelTextMessage { ChannelId = x, Content = message.Text, Timestamp = DateTime.Now }))
            .Switch()
            .Subscribe(OnMessage, Log.HandleUiException)
            .AddTo(Anchors);
    }

    [AuraProperty]
    public string ChannelId { get; set; }

    public AuraTextMessage LastAuraMessage => LastMessage;

    public IObservableList<ChannelTextMessage> Messages => messages;

    public IAuraEventDataSource EventLogSource { get; }

    private void OnMessage(ChannelTextMessage message)
    {
        messages.Add(message);
        HandleMessage(new AuraTextMessage
        {
            Timestamp = message.Timestamp,
            Sender = message.Username,
            Channel = message.ChannelId,
            Text = message.Content
        });
    }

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
