/*
 * Emits an increasing tick counter to subscribers from a one-shot System.Threading.Timer that
 * re-arms itself after each tick. Each callback disarms the timer under the shared lock and pushes
 * the next index through a subject. It then measures how long delivery took and schedules one more
 * shot, optionally shortening the delay by that time. Disposal nulls the timer under the same
 * lock, and each callback checks for that before emitting and again before re-arming. A failure
 * during delivery ends the stream with an error.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;
namespace TordaLor.Services;

internal sealed class ObservableTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(ObservableTimer).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool compensateExecutionTime;
    private readonly ISubject<long> ticks;
    private readonly object gate;
    private readonly Lazy<string> description;
    /// <summary>
    /// Counts emitted ticks starting at 0; it is incremented even when no one is subscribed.
    /// </summary>
    private long tickIndex;
    private Timer timer;
    private readonly string timerName;

    public ObservableTimer(string name, TimeSpan dueTime, TimeSpan period, bool compensateExecutionTime)
    {
        ticks = new Subject<long>();
        gate = new object();
        timerName = name;
        description = new Lazy<string>(() =>
        {
            var prefix = string.IsNullOrEmpty(name) ? name : "Unnamed timer " + name;
            return dueTime == TimeSpan.Zero
                ? $"{prefix} ({period.TotalMilliseconds:##})"
                : $"{prefix} ({dueTime.TotalMilliseconds:##}/{period.TotalMilliseconds:##})";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating PeriodicTimer {this}");
        }

        this.period = period;
        this.compensateExecutionTime = compensateExecutionTime;
        // A period of -1 ms makes this a single shot after dueTime, so the next tick is only
        // scheduled once HandleTick has finished delivering the current one.
        timer = new Timer(HandleTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        // Registered with Anchors so that disposing this object disposes the timer; setting the
        // field to null under gate is the signal HandleTick checks.
        Disposable.Create(delegate
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Timer {this} - disposing internal timer");
            }

            lock (gate)
            {
                if ((Log.IsDebugEnabled ? 1 : 0) != 0)
                {
                    Log.Debug($"Timer {this} - disposing internal timer: {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void HandleTick(object state)
    {
        TimeSpan elapsed = TimeSpan.Zero;
        long timestamp;
        try
        {
            if ((Log.IsDebugEnabled ? 1 : 0) != 0)
            {
                Log.Debug($"Timer {this} tick started executing");
            }

            lock (gate)
            {
                // A callback that was already queued when disposal ran finds null here and exits
                // without emitting.
                if ((timer == null ? 1 : 0) != 0)
                {
                    if ((Log.IsDebugEnabled ? 1 : 0) != 0)
                    {
                        Log.Debug($"Timer {this} - aborting tick - internal timer was disposed");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Executing Timer stop: {this}");
                }

                // Disarms the timer before delivery; it is re-armed only further down, after
                // subscribers return.
                timer.Change(-1, -1);
            }

            timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Executing Timer OnNext: {this}");
            }

            // Subscribe wraps every observer in Synchronize on gate, so delivery takes the lock
            // and disposal waits until the observers return. An exception thrown by an observer
            // lands in the catch below.
            ticks.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Executed Timer OnNext: {this}");
            }

            elapsed = TimeSpan.FromSeconds((double)(Stopwatch.GetTimestamp() - timestamp) / (double)Stopwatch.Frequency);
            lock (gate)
            {
                // Checked again because disposal may have run while subscribers were handling the
                // tick.
                if ((timer == null ? 1 : 0) != 0)
                {
                    if ((Log.IsDebugEnabled ? 1 : 0) != 0)
                    {
                        Log.Debug($"Timer {this} - aborting tick - internal timer was disposed");
                    }

                    return;
                }

                // With compensation the delay is period minus delivery time, floored at zero: a
                // 1000 ms period with 300 ms elapsed gives 700 ms, and 1500 ms elapsed gives 0.
                // Without compensation the full period is used.
                TimeSpan timeSpan = TimeSpan.FromMilliseconds((!compensateExecutionTime ? 0 : 1) != 0 ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Timer {this} - computed next execution delay: {timeSpan}");
                }

                // A zero period keeps the timer one-shot, so the next HandleTick has to re-arm it
                // again.
                timer.Change(timeSpan, TimeSpan.Zero);
            }
        }
        catch (Exception value)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"Timer {this} tick failed", value);
            }

            // Terminates the subject for every subscriber, and the timer stays unarmed because the
            // Change call was skipped.
            ticks.OnError(value);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                // elapsed stays zero when the failure happened before delivery was timed.
                Log.Debug($"Timer {this} tick completed work ({elapsed.TotalMilliseconds:F0}ms)");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Sharing gate with HandleTick and disposal serializes notifications with the timer's stop
        // and re-arm steps.
        return System.Reactive.Linq.Observable.Synchronize(ticks, gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
