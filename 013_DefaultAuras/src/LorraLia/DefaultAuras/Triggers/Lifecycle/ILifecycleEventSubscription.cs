/*
 * Read-only subscription to a named event, with subscribe and trigger times, that raises
 * property-change notifications.
 */
using System;
using System.ComponentModel;

namespace LorraLia.DefaultAuras.Triggers.Lifecycle;

public interface ILifecycleEventSubscription : INotifyPropertyChanged
{
    string EventName { get; }
    DateTimeOffset SubscribedAt { get; }
    DateTimeOffset TriggeredAt { get; }
}
