/*
 * Publishes lifecycle events as an observable stream.
 */
using System;

namespace LorraLia.Shared.Services;

public interface ILifecycleEventsProvider
{
    IObservable<LifecycleEventArgs> Events { get; }
}
