using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Services;

/// <summary>
/// AppStarted when the provider is made (at start), AppClosed when the process exits; both are replayed, so
/// a subscriber that comes later still sees what has happened.
/// </summary>
public sealed class LifecycleEventsProvider : DisposableReactiveObject, ILifecycleEventsProvider
{
    private readonly ReplaySubject<LifecycleEventArgs> events = new();
    private readonly IClock clock;

    public LifecycleEventsProvider(IClock clock)
    {
        this.clock = clock;
        events.AddTo(Anchors);
        Raise(LifecycleEventType.AppStarted);

        Observable.FromEventPattern<EventHandler, EventArgs>(h => AppDomain.CurrentDomain.ProcessExit += h, h => AppDomain.CurrentDomain.ProcessExit -= h)
            .Take(1)
            .Subscribe(_ => Raise(LifecycleEventType.AppClosed))
            .AddTo(Anchors);
    }

    public IObservable<LifecycleEventArgs> Events => events.AsObservable();

    private void Raise(LifecycleEventType eventType)
    {
        events.OnNext(new LifecycleEventArgs { EventName = eventType.ToString(), Timestamp = clock.Now });
    }
}
