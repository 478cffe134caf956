using System.Reactive.Concurrency;
using LorraLia.Shared.Model;
using LorraLia.Shared.Triggers;
using ReactiveUI;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.DefaultAuras.Triggers.Timer;

/// <summary>
/// Trigger that stays inactive for TimerActivationPeriod, then active for TimerDeactivationPeriod, and repeats;
/// changing either period restarts the cycle from the inactive state.
/// </summary>
public sealed class TimerTrigger : LegacyAuraTriggerBase<TimerTriggerProperties>, ITimerTrigger
{
    private readonly IScheduler scheduler;

    public TimerTrigger([Dependency(WellKnownSchedulers.Background)] IScheduler scheduler)
    {
        this.scheduler = scheduler;

        this.WhenAnyValue(x => x.TimerActivationPeriod, x => x.TimerDeactivationPeriod, (activation, deactivation) => new { activation, deactivation })
            .Select(x => CreateCycle(x.activation, x.deactivation))
            .Switch()
            .SubscribeSafe(x => OnTrigger(x), Log.HandleUiException)
            .AddTo(Anchors);
    }

    public DateTime? TimerActivationTimestamp { get; private set; }

    public DateTime? TimerDeactivationTimestamp { get; private set; }

    [AuraProperty]
    public TimeSpan TimerActivationPeriod { get; set; } = TimeSpan.FromSeconds(1);

    [AuraProperty]
    public TimeSpan TimerDeactivationPeriod { get; set; } = TimeSpan.FromSeconds(1);

    /// <summary>
    /// The interval before activation, in seconds.
    /// </summary>
    public double IntervalSeconds => TimerActivationPeriod.TotalSeconds;

    public TimerStatus Status { get; set; }

    public Action<Exception> ErrorHandler => Log.HandleUiException;

    private IObservable<bool> CreateCycle(TimeSpan activationPeriod, TimeSpan deactivationPeriod)
    {
        var cycle = Observable.Defer(() =>
            {
                TimerDeactivationTimestamp = scheduler.Now.LocalDateTime;
                return Observable.Return(false);
            })
            .Concat(Observable.Timer(activationPeriod, scheduler).Select(_ =>
            {
                TimerActivationTimestamp = scheduler.Now.LocalDateTime;
                return true;
            }))
            .Concat(Observable.Timer(deactivationPeriod, scheduler).IgnoreElements().Select(_ => false));
        return cycle.Repeat();
    }

    protected override void VisitLoad(TimerTriggerProperties source)
    {
        base.VisitLoad(source);
        TimerActivationPeriod = source.ActivationPeriod;
        TimerDeactivationPeriod = source.DeactivationPeriod;
    }

    protected override void VisitSave(TimerTriggerProperties target)
    {
        base.VisitSave(target);
        target.ActivationPeriod = TimerActivationPeriod;
        target.DeactivationPeriod = TimerDeactivationPeriod;
    }
}
