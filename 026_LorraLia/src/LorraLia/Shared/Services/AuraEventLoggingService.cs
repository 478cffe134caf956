using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace LorraLia.Shared.Services;

/// <summary>
/// Publishes every logged AuraEvent to the subscribers of Events, such as the event log viewer.
/// </summary>
public sealed class AuraEventLoggingService : IAuraEventLoggingService
{
    private readonly ISubject<AuraEvent> events = Subject.Synchronize(new Subject<AuraEvent>());

    public AuraEventLoggingService()
    {
        Events = events.AsObservable();
    }

    public IObservable<AuraEvent> Events { get; }

    public void LogMessage(AuraEvent auraEvent)
    {
        events.OnNext(auraEvent);
    }
}
