/*
 * Publishes a tick count starting at zero as an IObservable<long>. A one-shot
 * System.Threading.Timer drives it and is re-armed only after each emission, so ticks never
 * overlap. Each tick suspends the timer under the gate and emits to subscribers outside the lock.
 * It then reschedules for the period, optionally reduced by the time the emission took. Disposing
 * the anchors disposes the timer under the same gate, and a tick that finds the timer null stops.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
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

    private readonly ISubject<long> subject;

    private readonly object gate;

    /// <summary>
    /// Built lazily from the captured constructor arguments, so the debug line logged before the
    /// period field is assigned still formats correctly.
    /// </summary>
    private readonly Lazy<string> description;

    /// <summary>
    /// Next value to emit, starting at zero; OnTimerTick only runs one at a time because the timer
    /// is re-armed after emission.
    /// </summary>
    private long counter;

    private Timer timer;

    private readonly string timerName;

    public ObservableTimer(string name, TimeSpan dueTime, TimeSpan period, bool compensateExecutionTime)
    {
        subject = new Subject<long>();
        gate = new object();
        timerName = name;
        description = new(delegate
        {
            string text = (string.IsNullOrEmpty(name) ? name : ("Timer@" + name));
            if (dueTime != TimeSpan.Zero)
            {
                return $"[{text} {period.TotalMilliseconds:F0}ms (started after {dueTime.TotalMilliseconds:F0}ms)]";
            }

            return $"[{text} {period.TotalMilliseconds:F0}ms]";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Starting");
        }

        this.period = period;
        // An infinite period makes this a single firing after dueTime; OnTimerTick re-arms it on
        // every tick.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        Disposable.Create(delegate
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(FormattableString.Invariant($"[{this}] Disposing, timer {timer}"));
            }

            // Taking the gate keeps disposal from interleaving with a tick's suspend or re-arm
            // step, which checks for null under the same lock.
            lock (gate)
            {
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(base.Anchors);
        this.compensateExecutionTime = compensateExecutionTime;
    }

    public string TimerName => timerName;

    private void OnTimerTick(object? state)
    {
        TimeSpan elapsed = TimeSpan.Zero;
        long timestamp;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Timer activated");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer was disposed, exiting lock");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Suspending timer");
                }

                // Halts further firing while subscribers run; the delay for the next tick is set
                // at the end of this method.
                timer.Change(-1, -1);
            }

            timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Emitting new timer event");
            }

            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Timer event emitted");
            }

            // Measures only the OnNext call, that is, how long subscribers took to handle the
            // tick.
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                // Disposal may have happened while subscribers ran outside the lock, in which case
                // the tick ends without re-arming.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer was disposed, exiting lock");
                    }

                    return;
                }

                // With compensation, a 1000ms period and a 300ms emission give a 700ms delay, and
                // a 1500ms emission clamps to 0 so the next tick fires at once. Without
                // compensation the full period is used.
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(compensateExecutionTime ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Resuming timer with {timeSpan}");
                }

                // A zero period keeps the timer one-shot, so the next tick can only start after
                // this one has finished.
                timer.Change(timeSpan, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Error occured while processing timer event", ex);
            }

            // This ends the sequence for all subscribers, and because execution skips the re-arm
            // step the timer stays suspended.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Timer iteration finished in {elapsed.TotalMilliseconds:F1}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronizing on the same gate serializes observer notifications with the timer's
        // suspend, re-arm and dispose steps.
        return subject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
