/*
 * Turns a System.Threading.Timer into an observable of tick counts 0, 1, 2, ... whose ticks never
 * overlap: each tick pauses the timer, emits to subscribers, then re-arms it one-shot, optionally
 * subtracting the handling time from the next delay. A shared lock keeps disposal from racing a
 * tick, and an exception raised during a tick reaches subscribers through OnError.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool compensateExecutionTime;
    private readonly ISubject<long> subject;
    /// <summary>
    /// Shared by tick handling, disposal and each subscription's Synchronize, so subscriber
    /// callbacks, pausing or re-arming, and disposal never run at once.
    /// </summary>
    private readonly object gate;
    private readonly Lazy<string> description;
    private long counter;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool compensateExecutionTime)
    {
        subject = new Subject<long>();
        gate = new object();
        timerName = name;
        description = new Lazy<string>(FormatTimerName);
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] CTOR");
        }

        this.period = period;
        this.compensateExecutionTime = compensateExecutionTime;
        // An infinite period (-1 ms) makes the first firing one-shot after dueTime;
        // HandleTimerTick schedules every later firing.
        timer = new Timer(HandleTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(DisposeTimer).AddTo(Anchors);
        string FormatTimerName()
        {
            string n = string.IsNullOrEmpty(timerName) ? timerName : ("anon." + timerName);
            return new StringBuilder().Append(n).Append(dueTime == TimeSpan.Zero ? null : new StringBuilder().Append(", start: ").Append(dueTime.TotalMilliseconds).Append("ms").ToString())
                .Append(", interval: ")
                .Append(period.TotalMilliseconds)
                .Append("ms")
                .ToString();
        }

        void DisposeTimer()
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing...");
            }

            // Taking the gate makes disposal wait for any pause, re-arm or subscriber callback in
            // progress; clearing the field then tells a pending tick to stop.
            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer {timer}");
                }

                if (timer != null)
                {
                    timer.Dispose();
                }

                timer = null;
            }
        }
    }

    public string TimerName => timerName;

    private void HandleTimerTick(object state)
    {
        var val = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Timer triggered");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer has already been disposed");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Pausing Timer");
                }

                // Stops the timer while subscribers run, so no further tick is queued until it is
                // re-armed below.
                timer.Change(-1, -1);
            }

            long timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] OnNext <TimerData>");
            }

            // Emitted outside the gate; each synchronized subscription takes the gate itself while
            // handling the value, and the counter starts at 0.
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] OnNext end");
            }

            val = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer has already been disposed, not scheduling a new timer");
                    }

                    return;
                }

                // With compensation, a 1000 ms period and 300 ms of handling give a 700 ms wait;
                // 1500 ms of handling floors at 0 and fires at once.
                TimeSpan timeSpan = ((!compensateExecutionTime) ? period : TimeSpan.FromMilliseconds(Math.Max(0.0, (period - val).TotalMilliseconds)));
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Scheduling next timer: {timeSpan}");
                }

                // A zero period keeps the timer one-shot, so the next tick again comes only
                // through this method.
                timer.Change(timeSpan, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Error occured in timer loop", ex);
            }

            // The timer stays paused after an error, so no further values follow the OnError.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Execution time: {val.TotalMilliseconds}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return subject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        // The description is built once, on first formatting, from the constructor's name, due
        // time and period.
        builder.Append(description.Value);
    }
}
