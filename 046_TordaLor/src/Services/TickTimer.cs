/*
 * Drives a System.Threading.Timer that fires once and re-arms itself after each tick, publishing
 * an increasing tick number to subscribers through a subject. Each callback stops the timer under
 * a lock, emits the tick, then schedules the next one, so ticks never overlap. The same lock
 * guards disposal and serializes notifications to subscribers. An exception thrown while handling
 * a tick becomes OnError on the subject.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData.Kernel;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TickTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickTimer).PrepareLogger();
        
    private readonly TimeSpan period;
    private readonly bool onlyAskForRestDelay;
    private readonly System.Reactive.Subjects.ISubject<long> tick = new System.Reactive.Subjects.Subject<long>();
    private readonly object sync = new();
    private readonly Lazy<string> toStringValue;
    private long tickId;
    private Timer timer;

    public TickTimer(string name, TimeSpan dueTime, TimeSpan period, bool onlyAskForRestDelay)
    {
        this.period = period;
        this.onlyAskForRestDelay = onlyAskForRestDelay;
        TimerName = name;
        toStringValue = new Lazy<string>(() =>
        {
            var displayName = string.IsNullOrEmpty(name) ? name : "N/A" + name;
            return dueTime == TimeSpan.Zero
                ? $"Name: {displayName}, Period: {period.TotalMilliseconds:F3}ms"
                : $"Name: {displayName}, DueTime: {dueTime.TotalMilliseconds:F3}ms, Period: {period.TotalMilliseconds:F3}ms";
        });
        // A period of -1 ms makes the timer fire only once, and Tick re-arms it after each
        // emission.
        timer = new Timer(Tick, null, dueTime, TimeSpan.FromMilliseconds(-1L));
        Disposable.Create(() =>
        {
            lock (sync)
            {
                var timer = this.timer;
                if (timer == null)
                    return;
                timer.Dispose();
                this.timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private void Tick(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            lock (sync)
            {
                // Disposal sets timer to null under the same lock, so a callback racing with
                // disposal stops here instead of touching a disposed timer.
                if (timer == null)
                    return;
                timer.Change(-1, -1);
            }

            var stopwatchStart = Stopwatch.GetTimestamp();
            tick.OnNext(tickId++);
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - stopwatchStart) / (float) Stopwatch.Frequency);
            lock (sync)
            {
                if (timer == null)
                    return;
                // For example, with a 100 ms period and handlers taking 30 ms, the next tick comes
                // in 70 ms when onlyAskForRestDelay is set and in 100 ms otherwise. Handlers
                // taking 150 ms give zero, so the next tick fires immediately.
                var timeSpan = TimeSpan.FromMilliseconds(onlyAskForRestDelay ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                timer.Change(timeSpan, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            tick.OnError(ex);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return tick.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder toStringBuilder)
    {
        base.FormatToString(toStringBuilder);
        toStringBuilder.Append($"{toStringValue.Value}");
    }
}
