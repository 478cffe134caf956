using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Triggers.Lifecycle;

/// <summary>
/// One event name the lifecycle trigger listens to; TriggeredAt stays default until the event arrives.
/// </summary>
internal sealed class LifecycleEventSubscription : DisposableReactiveObject, ILifecycleEventSubscription
{
    public string EventName { get; init; }

    public DateTimeOffset SubscribedAt { get; init; }

    public DateTimeOffset TriggeredAt { get; set; }
}
