/*
 * Emits an increasing count, starting at 0, to subscribers from a System.Threading.Timer that is
 * armed for a single callback and re-armed by hand after each tick, so ticks never overlap. Each
 * tick stops the timer under the lock, pushes the value outside it, then reschedules, optionally
 * shortening the wait by the time subscribers took. Disposal nulls the timer under the same lock,
 * and both halves of a tick check for that null so a late callback exits quietly. Subscriber calls
 * are synchronized on that lock too.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

internal sealed class ReactiveTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(ReactiveTimer).PrepareLogger();

    /// <summary>
    /// Next value to emit; only DoTick touches it, and DoTick cannot run twice at once because the
    /// timer is re-armed only after subscribers return.
    /// </summary>
    private long counter;
    private readonly TimeSpan period;
    private readonly bool compensateDelay;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object stateLocker = new();
    private readonly Lazy<string> timerToStringValue;
    private Timer timer;

    public ReactiveTimer(string timerName, TimeSpan startDelay, TimeSpan period, bool compensateDelay)
    {
        TimerName = timerName;
        timerToStringValue = new Lazy<string>(
            () =>
            {
                // A null or empty name gives no prefix; "poll" gives "[poll] ", so a 250ms period
                // with no start delay prints "[poll] 250.0000ms".
                var prefix = string.IsNullOrEmpty(timerName) ? timerName : $"[{timerName}] ";
                if (startDelay == TimeSpan.Zero)
                {
                    return $"{prefix}{period.TotalMilliseconds:F4}ms";
                }
                else
                {
                    return $"{prefix}(StartDelay: {startDelay.TotalMilliseconds:F4}ms) {period.TotalMilliseconds:F4}ms";
                }
            });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Initializing...");
        }

        this.period = period;
        this.compensateDelay = compensateDelay;
        // An infinite period makes this fire once after startDelay; DoTick re-arms it for each
        // following tick.
        timer = new Timer(DoTick, null, startDelay, Timeout.InfiniteTimeSpan);
        // Registered on Anchors so the timer is disposed and nulled when the object's anchors are
        // disposed.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Stopping timer");
            }

            lock (stateLocker)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private void DoTick(object state)
    {
        var execTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Generating value...");
            }

            lock (stateLocker)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Tick is called after object was disposed, exiting...");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Dropping current timeout before invoking subscribers");
                }

                // Stops the timer while subscribers run, so no callback can start before
                // rescheduling.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var start = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Calling subscribers");
            }

            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Subscribers called");
            }

            // Elapsed stopwatch ticks divided by Frequency gives seconds.
            execTime = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - start) / Stopwatch.Frequency);
            lock (stateLocker)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Tick is called after object was disposed, exiting...");
                    }

                    return;
                }

                // With period 1000ms and subscribers taking 300ms, compensation waits 700ms; if
                // they take 1500ms the wait is clamped to 0 and the next tick fires at once.
                var delay = TimeSpan.FromMilliseconds(compensateDelay ? Math.Max(0, period.TotalMilliseconds - execTime.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Rescheduling with period {delay}");
                }

                // A zero period again schedules one callback only.
                timer.Change(delay, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Exception occured while handling observable timer", ex);
            }
            // If a subscriber throws, the timer stays stopped from the earlier Change, so the
            // error ends ticking as well as the sequence.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] TimerPeriod: {execTime.TotalMilliseconds:F4}MS");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observer calls run inside lock(stateLocker), so disposal and rescheduling wait while a
        // subscriber is running.
        return subject.Synchronize(stateLocker).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(timerToStringValue.Value);
    }
}
