/*
 * Emits an increasing counter from a one-shot threading timer that is rearmed after each tick.
 * Each callback disarms the timer, pushes the next value to subscribers and then rearms it. When
 * the period is relative, time spent in subscribers is taken off the next wait. One lock guards
 * the timer against disposal and also serializes delivery to subscribers.
 */
using System;
using System.Diagnostics;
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
    private readonly TimeSpan period;
    private readonly bool isPeriodRelative;
    private readonly ISubject<long> wrapped = new Subject<long>();
    private readonly object startStopSyncRoot = new object();
    private readonly Lazy<string> timerFullName;
    private long tick;

    private Timer fastTimer;
    private readonly string timerId;

    public TickObservable(string timerId, TimeSpan due, TimeSpan period, bool isPeriodRelative)
    {
        this.timerId = timerId;

        timerFullName = new Lazy<string>(() =>
        {
            // A null or empty id is kept as is; otherwise it reads "Timer " plus the id. With zero
            // due time, the due time is left out, so id x with a 250ms period gives "[Timer x @
            // 250ms]".
            var displayName = string.IsNullOrEmpty(timerId) ? timerId : "Timer " + timerId;
            return due == TimeSpan.Zero
                ? $"[{displayName} @ {period.TotalMilliseconds:F0}ms]"
                : $"[{displayName} @ {due.TotalMilliseconds:F0}ms, {period.TotalMilliseconds:F0}ms]";
        });
            
        if (Log.IsDebugEnabled) Log.Debug($"Creating new fast timer @{this}...");
        this.period = period;
        this.isPeriodRelative = isPeriodRelative;

        // A period of -1 ms makes the timer fire once; OnTimer rearms it, so callbacks cannot
        // overlap.
        fastTimer = new Timer(OnTimer, null, due, TimeSpan.FromMilliseconds(-1));

        Disposable
            .Create(
                () =>
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Disposing fast timer @{this}...");
                    // Under the lock, disposal waits for any rearm or delivery in progress. The
                    // null check makes a second dispose do nothing.
                    lock (startStopSyncRoot)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"Disposing fast timer @{this}, timer: {fastTimer}");
                        if (fastTimer == null)
                        {
                            return;
                        }
                        fastTimer.Dispose();
                        fastTimer = null;
                    }
                })
            .AddTo(Anchors);
    }

    public string TimerName => timerId;
        
    private void OnTimer(object state)
    {
        var stopwatch = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"@{this}, tick begin");
            lock (startStopSyncRoot)
            {
                // After disposal, a late callback exits here without emitting.
                if (fastTimer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"@{this}, tick is disposed, exiting...");
                    return;
                }
                if (Log.IsDebugEnabled) Log.Debug($"@{this}, canceling ongoing timer");
                fastTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            var stopwatchTs = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"@{this}, emitting tick");
            // Subscribers run on the timer thread, while the Synchronize wrapper from Subscribe
            // holds startStopSyncRoot.
            wrapped.OnNext(tick++);
            if (Log.IsDebugEnabled) Log.Debug($"@{this}, completed emitting tick");
            // Elapsed stopwatch ticks are divided by ticks per second to get the time subscribers
            // took.
            stopwatch = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - stopwatchTs) / (float) Stopwatch.Frequency);
            lock (startStopSyncRoot)
            {
                if (fastTimer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"@{this}, tick is disposed, exiting...");
                    return;
                }
                    
                // With a 100ms period, a relative timer whose subscribers took 30ms waits 70ms; if
                // they took 150ms it waits 0ms. A non-relative timer always waits the full 100ms
                // after emitting.
                var nextTickPeriod = TimeSpan.FromMilliseconds(isPeriodRelative ? Math.Max(0, this.period.TotalMilliseconds - stopwatch.TotalMilliseconds) : this.period.TotalMilliseconds);
                if (Log.IsDebugEnabled) Log.Debug($"@{this}, starting timer after {nextTickPeriod}");
                // A zero period keeps the timer one-shot, so the next callback rearms it again.
                fastTimer.Change(nextTickPeriod, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"@{this}, Error occured in timer ticking", ex);
            // The timer was disarmed and is not rearmed, so an exception ends ticking as well as
            // the sequence.
            wrapped.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"@{this}, tick end, stopwatch: {stopwatch.TotalMilliseconds:F3}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return wrapped.Synchronize(startStopSyncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(timerFullName.Value);
    }
}
