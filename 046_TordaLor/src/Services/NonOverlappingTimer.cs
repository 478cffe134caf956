/*
 * Runs a one-shot System.Threading.Timer that pushes an increasing counter to subscribers and
 * re-arms itself only after each push has finished, so ticks never overlap. Each callback suspends
 * the timer under the gate, publishes outside it, then computes the next due time and re-arms
 * under the gate again. Disposal clears the timer field under the same gate, and each callback
 * checks it before touching the timer. An exception raised during an iteration is forwarded as
 * OnError and leaves the timer suspended.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class NonOverlappingTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(NonOverlappingTimer).PrepareLogger();

    /// <summary>
    /// Interval between the end of one push and the next push, optionally reduced by how long the
    /// push took.
    /// </summary>
    private readonly TimeSpan period;
    private readonly bool compensateForElapsed;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> description;
    /// <summary>
    /// Only touched inside the callback, which never runs concurrently with itself.
    /// </summary>
    private long counter;
    private Timer timer;
    private readonly string timerName;

    public NonOverlappingTimer(string name, TimeSpan dueTime, TimeSpan period, bool compensateForElapsed)
    {
        description = new Lazy<string>(() =>
        {
            var displayName = string.IsNullOrEmpty(name) ? name : $"Timer_{name}";
            if (dueTime == TimeSpan.Zero)
                return $"[{displayName}] -> {period.TotalMilliseconds:F0}ms";
            return $"[{displayName}] -> {dueTime.TotalMilliseconds:F0}ms -> {period.TotalMilliseconds:F0}ms";
        });
        timerName = name;
        if (Log.IsDebugEnabled)
            Log.Debug($"Creating timer: {this}");
        this.period = period;
        // An infinite period makes this a single firing; rescheduling happens inside the callback.
        timer = new Timer(HandleTimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1d));
        // Registered with Anchors so the timer is torn down with this object; nulling the field is
        // what later callbacks check for.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"Disposing timer: {this}");
            lock (gate)
            {
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
        this.compensateForElapsed = compensateForElapsed;
    }

    public string TimerName => timerName;

    private void HandleTimerCallback(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"Timer ({this}): running timer");
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug($"Timer {this} has already been destroyed - stopping execution");
                    return;
                }

                if (Log.IsDebugEnabled)
                    Log.Debug($"Timer {this} has started - suspending to prevent overlapping execution");
                // Stops any further firing while subscribers handle this tick.
                timer.Change(-1, -1);
            }

            var startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
                Log.Debug($"Timer ({this}): pushing event");
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
                Log.Debug($"Timer ({this}): event published");
            // Measures only the OnNext call, that is, the time subscribers spent on this tick.
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTimestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug($"Timer {this} has already been destroyed - stopping execution");
                    return;
                }

                // With compensation, a 1000ms period and a 300ms push give a 700ms wait; a 1200ms
                // push clamps to 0 and fires at once. Without it the full period is waited.
                var nextDueTime = TimeSpan.FromMilliseconds(compensateForElapsed ? Math.Max(0d, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                    Log.Debug($"Timer [${this}] finished - resuming execution in {nextDueTime}");
                // A zero period again means one firing, keeping the suspend-and-rearm cycle.
                timer.Change(nextDueTime, TimeSpan.Zero);
            }
        }
        catch (Exception exception)
        {
            if (Log.IsWarnEnabled)
                Log.Warn($"Timer [${this}] iteration error", exception);
            // A failure after the suspension above skips rearming, so no further ticks follow.
            subject.OnError(exception);
        }
        finally
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"Timer [{this}] iteration has finished, elapsed {elapsed.TotalMilliseconds:F0}ms");
        }
    }

    public IDisposable Subscribe([NotNull] IObserver<long> observer)
    {
        // Delivery to observers is serialized on the same gate used for disposal and rearming.
        return Observable.Synchronize(subject, gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
