/*
 * Trigger contract holding an observable list of lifecycle event subscriptions.
 */
using DynamicData;
using LorraLia.Shared.Services;
using LorraLia.Shared.Triggers;

namespace LorraLia.DefaultAuras.Triggers.Lifecycle;

public interface ILifecycleEventsTrigger : IAuraTrigger
{
    IObservableList<ILifecycleEventSubscription> Subscriptions { get; }
    /// <summary>
    /// Subscriptions can be added or removed either by event type or by plain event name.
    /// </summary>
    void AddSubscription(LifecycleEventType eventType);
    void RemoveSubscription(LifecycleEventType eventType);
    void AddSubscription(string eventName);
    void RemoveSubscription(string eventName);
}
