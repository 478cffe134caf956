/*
 * Wraps a System.Threading.Timer as an IObservable<long> that emits 0, 1, 2, ... on each tick.
 * Each firing is one-shot: the callback stops the timer, pushes the tick to subscribers, then
 * re-arms it for the next tick. All timer state changes and all subscriber notifications share the
 * one gate lock. Disposing through Anchors disposes the timer and nulls it, and any callback
 * already in flight sees null and stops.
 */
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace TordaLor.Services;

internal sealed class RepeatingTimerSource : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(RepeatingTimerSource).PrepareLogger();

    private readonly TimeSpan interval;

    private readonly bool autoReset;

    private readonly ISubject<long> subject = new Subject<long>();

    private readonly object gate = new object();

    private readonly Lazy<string> nameSupplier;

    private long tickIndex;

    private Timer timer;

    private readonly string timerName;

    public RepeatingTimerSource(string timerName, TimeSpan initialDelay, TimeSpan interval, bool autoReset)
    {
        this.interval = interval;
        this.autoReset = autoReset;
        // Stops the timer under the same lock the callback checks, so a tick racing with disposal
        // does not re-arm a disposed timer.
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
        this.timerName = timerName;
        nameSupplier = new Lazy<string>(() =>
        {
            string arg = (string.IsNullOrEmpty(timerName) ? timerName : ("```" + timerName));
            if (initialDelay != TimeSpan.Zero)
            {
                return $"{arg}, initialDelay: {initialDelay.TotalMilliseconds}ms, trigger interval: {interval.TotalMilliseconds}ms";
            }
            return $"{arg}, trigger interval: {interval.TotalMilliseconds}ms";
        });
        // A period of -1 ms (Infinite) makes the first firing one-shot; each callback schedules
        // the next one itself.
        timer = new Timer(HandleTimerCallback, null, initialDelay, TimeSpan.FromMilliseconds(-1.0));
    }

    public string TimerName => timerName;

    private void HandleTimerCallback(object state)
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        try
        {
            lock (gate)
            {
                if (timer == null)
                {
                    return;
                }
                // Stopping the timer before notifying means a slow subscriber cannot cause
                // overlapping callbacks.
                timer.Change(-1, -1);
            }

            long timestamp = Stopwatch.GetTimestamp();
            subject.OnNext(tickIndex++);
            timeSpan = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);
            lock (gate)
            {
                if (timer != null)
                {
                    // With autoReset, the handler's run time is subtracted to keep a steady
                    // rhythm: with a 1000 ms interval and 300 ms spent, the next tick comes in 700
                    // ms, and with 1200 ms spent, Max clamps it to 0. Without autoReset, the full
                    // interval always follows the end of the handler.
                    TimeSpan timeSpan2 = TimeSpan.FromMilliseconds(autoReset ? Math.Max(0.0, interval.TotalMilliseconds - timeSpan.TotalMilliseconds) : interval.TotalMilliseconds);
                    timer.Change(timeSpan2, TimeSpan.Zero);
                }
            }
        }
        catch (Exception error)
        {
            // If a subscriber throws, the re-arm step is skipped, so the timer stays stopped after
            // reporting the error.
            subject.OnError(error);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize on gate runs each observer call under the lock that guards the timer.
        return subject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        // The description is built once on first use and then cached.
        builder.Append(nameSupplier.Value);
    }
}
