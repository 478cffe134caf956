/*
 * Produces an observable sequence of counter values 0, 1, 2 and so on, driven by a one-shot
 * System.Threading.Timer that is re-armed after each tick, so ticks never overlap. The constructor
 * arms the first tick at dueTime. Each callback stops the timer, pushes the next value, then
 * schedules the following tick a full period later, or the period minus the time the subscribers
 * took. A shared lock guards the timer field against disposal, which sets it to null so that later
 * callbacks exit early.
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

internal sealed class PeriodicTimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(PeriodicTimerObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool countExecutionTimeIntoPeriod;
    private readonly ISubject<long> innerSubject = new Subject<long>();
    private readonly object sync = new object();

    private readonly Lazy<string> toStringProvider;

    private long counter;
    private Timer innerTimer;
    private readonly string timerName;

    public PeriodicTimerObservable(
        string timerName,
        TimeSpan dueTime,
        TimeSpan period,
        bool countExecutionTimeIntoPeriod)
    {
        this.timerName = timerName;

        // Builds the label once, on first use, for log output. A null or empty name is kept as it
        // is, otherwise it gets the prefix "Timer ", and DueTime is shown only when it is nonzero.
        toStringProvider = new Lazy<string>(() =>
        {
            var name = string.IsNullOrEmpty(timerName) ? timerName : "Timer " + timerName;
            if (dueTime == TimeSpan.Zero)
            {
                return $"{name} Period: {period.TotalMilliseconds}ms";
            }

            return $"{name} DueTime: {dueTime.TotalMilliseconds}ms, Period: {period.TotalMilliseconds}ms";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Initializing new {nameof(PeriodicTimerObservable)} instance");
        }

        this.period = period;
        this.countExecutionTimeIntoPeriod = countExecutionTimeIntoPeriod;

        // A period of -1 ms is infinite, so the timer fires only once; TimerCallback re-arms it
        // after each tick.
        innerTimer = new Timer(TimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));
        // Added to Anchors, so disposing this object disposes the timer under the lock and sets
        // the field to null, which every callback checks.
        Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer");
                }

                lock (sync)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Disposing inner timer {innerTimer}");
                    }

                    innerTimer?.Dispose();
                    innerTimer = null;
                }
            }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void TimerCallback(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Timer tick");
            }

            lock (sync)
            {
                if (innerTimer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Inner timer has already been disposed");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Stopping {nameof(innerTimer)}");
                }

                // Cancels any pending fire while subscribers run; the lock keeps disposal from
                // slipping in between the null check and this call.
                innerTimer.Change(-1, -1);
            }

            var started = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Generating new value");
            }

            // Only this line touches the counter, and ticks never run at once because the timer is
            // re-armed only after this call returns.
            innerSubject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] New value generated");
            }

            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - started) / (float)Stopwatch.Frequency);
            // Checked again because disposal may have run while subscribers handled the value; a
            // disposed timer is not re-armed.
            lock (sync)
            {
                if (innerTimer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Inner timer has already been disposed");
                    }

                    return;
                }

                // Example: with a period of 1000 ms and subscribers taking 300 ms, the next tick
                // comes after 700 ms when countExecutionTimeIntoPeriod is set and 1000 ms
                // otherwise. A 1500 ms run is clamped to 0, so the next tick fires at once.
                var newDue = TimeSpan.FromMilliseconds(countExecutionTimeIntoPeriod ? Math.Max(0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Scheduling next tick after {newDue}");
                }

                innerTimer.Change(
                    newDue,
                    TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Error in tick()", ex);
            }

            // Ends the sequence for all subscribers; if the timer was already stopped, it stays
            // stopped because the re-arm step was skipped.
            innerSubject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Stopwatch elapsed: {elapsed.TotalMilliseconds:F4}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscriber receives notifications serialized on the same lock that guards the
        // timer.
        return innerSubject.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder memberPrinter)
    {
        base.FormatToString(memberPrinter);
        memberPrinter.Append(toStringProvider.Value);
    }
}
