using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Triggers.Lifecycle;

/// <summary>
/// Trigger that becomes active once one of the subscribed application lifecycle events has arrived.
/// </summary>
internal sealed class LifecycleTrigger : LegacyAuraTriggerBase<LifecycleTriggerProperties>, ILifecycleEventsTrigger
{
    private readonly SourceList<ILifecycleEventSubscription> subscriptions = new();
    private readonly IClock clock;

    public LifecycleTrigger(ILifecycleEventsProvider lifecycleEventsProvider, IClock clock)
    {
        this.clock = clock;
        subscriptions.AddTo(Anchors);
        Subscriptions = subscriptions.AsObservableList().AddTo(Anchors);

        // The provider replays what has happened, so each change of the subscriptions (e.g. the ones loaded
        // from the saved properties after construction) sees the events that arrived before it.
        subscriptions.Connect()
            .Select(_ => lifecycleEventsProvider.Events)
            .Switch()
            .SubscribeSafe(HandleEvent, Log.HandleUiException)
            .AddTo(Anchors);

        subscriptions.Connect()
            .SubscribeSafe(_ => UpdateTriggerValue(), Log.HandleUiException)
            .AddTo(Anchors);
    }

    public IObservableList<ILifecycleEventSubscription> Subscriptions { get; }

    public void AddSubscription(LifecycleEventType eventType)
    {
        AddSubscription(eventType.ToString());
    }

    public void RemoveSubscription(LifecycleEventType eventType)
    {
        RemoveSubscription(eventType.ToString());
    }

    public void AddSubscription(string eventName)
    {
        if (subscriptions.Items.Any(x => string.Equals(x.EventName, eventName, StringComparison.OrdinalIgnoreCase)))
        {
            return;
        }

        subscriptions.Add(new LifecycleEventSubscription { EventName = eventName, SubscribedAt = clock.Now });
    }

    public void RemoveSubscription(string eventName)
    {
        subscriptions.RemoveMany(subscriptions.Items.Where(x => string.Equals(x.EventName, eventName, StringComparison.OrdinalIgnoreCase)).ToArray());
    }

    private void HandleEvent(LifecycleEventArgs args)
    {
        foreach (var subscription in subscriptions.Items.OfType<LifecycleEventSubscription>()
                     .Where(x => string.Equals(x.EventName, args.EventName, StringComparison.OrdinalIgnoreCase)))
        {
            subscription.TriggeredAt = args.Timestamp;
        }

        UpdateTriggerValue();
    }

    private void UpdateTriggerValue()
    {
        OnTrigger(subscriptions.Items.Any(x => x.TriggeredAt != default));
    }

    protected override void VisitLoad(LifecycleTriggerProperties source)
    {
        base.VisitLoad(source);
        subscriptions.Clear();
        (source.EventNames ?? Array.Empty<string>()).ForEach(AddSubscription);
    }

    protected override void VisitSave(LifecycleTriggerProperties target)
    {
        base.VisitSave(target);
        target.EventNames = subscriptions.Items.Select(x => x.EventName).ToArray();
    }
}
