/*
 * Emits a running tick count 0, 1, 2 and so on from a one-shot System.Threading.Timer that is
 * re-armed after each tick, so ticks do not overlap. DoTick pauses the timer, pushes the count
 * through the subject, then schedules the next tick after the period. If subtractElapsedTime is
 * set, the time observers spent is deducted from that delay. The gate lock is shared by tick
 * handling, disposal and subscriber delivery.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TickObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();

    private readonly TimeSpan delayRealtime;
    private readonly bool subtractElapsedTime;
    private readonly ISubject<long> readySubject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> toStringValue;

    private long readyCount;
    private Timer timer;

    public TickObservable(string name, TimeSpan dueTime, TimeSpan period, bool subtractElapsedTime)
    {
        delayRealtime = period;
        this.subtractElapsedTime = subtractElapsedTime;
        TimerName = name;
        toStringValue = new Lazy<string>(() =>
        {
            var displayName = string.IsNullOrEmpty(name) ? name : "Timed #" + name;
            if (dueTime == TimeSpan.Zero)
            {
                return $"{displayName}; delay: {period.TotalMilliseconds:F2} ms";
            }

            return $"{displayName}; initialDelay: {dueTime.TotalMilliseconds:F2} ms, delay: {period.TotalMilliseconds:F2} ms";
        });
        // Registered with Anchors, so disposing this object stops the timer. Nulling the timer
        // under gate tells an in-flight DoTick to return instead of re-arming.
        Disposable.Create(() =>
        {
            lock (gate)
            {
                if (timer == null)
                {
                    return;
                }

                timer.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);

        // The infinite period makes the first firing one-shot, and DoTick does all later
        // scheduling.
        timer = new Timer(DoTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName { get; }

    private void DoTick(object state)
    {
        var elapsedTime = TimeSpan.Zero;
        try
        {
            long now;

            lock (gate)
            {
                if (timer == null)
                {
                    return;
                }

                timer.Change(-1, -1);
            }

            now = Stopwatch.GetTimestamp();

            readySubject.OnNext(readyCount++);
            elapsedTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - now) / (float)Stopwatch.Frequency);

            lock (gate)
            {
                if (timer == null)
                {
                    return;
                }
                    
                // Example: with a 100 ms period and observers taking 30 ms, the next delay is 70
                // ms. If they took 150 ms, the delay clamps to 0 and the next tick fires at once.
                var timeSpan = TimeSpan.FromMilliseconds(subtractElapsedTime ? Math.Max(0, delayRealtime.TotalMilliseconds - elapsedTime.TotalMilliseconds) : delayRealtime.TotalMilliseconds);
                timer.Change(timeSpan, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            // An observer exception arrives here after the timer was paused, so no further tick is
            // scheduled and subscribers receive OnError.
            readySubject.OnError(ex);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronizing on the same gate makes observer calls run one at a time and never
        // alongside pausing, rescheduling or disposal.
        return readySubject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder dto)
    {
        base.FormatToString(dto);
        dto.Append(toStringValue.Value);
    }
}
