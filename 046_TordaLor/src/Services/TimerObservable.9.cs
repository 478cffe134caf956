/*
 * Turns a one-shot System.Threading.Timer into an observable of ticks 0, 1, 2 and so on, re-arming
 * it by hand after subscribers finish each tick. The timer field, guarded by gate, doubles as a
 * liveness flag. Disposal nulls it under the lock, and the callback checks it both before stopping
 * the timer and before re-arming it. Subscriptions are synchronized on the same gate.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Timer = System.Threading.Timer;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan period;

    private readonly bool compensateProcessingTime;

    /// <summary>
    /// Fans each tick out to all current subscribers; a failure in the callback terminates it
    /// through OnError.
    /// </summary>
    private readonly ISubject<long> subject = new Subject<long>();

    private readonly object gate = new object();

    private readonly Lazy<string> description;

    /// <summary>
    /// Touched only in the callback, and callbacks don't overlap because the timer fires once per
    /// arming.
    /// </summary>
    private long counter;

    private Timer timer;

    private readonly string timerName;

    public string TimerName => timerName;

    public TimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool compensateProcessingTime)
    {
        timerName = name;
        description = new Lazy<string>(delegate
        {
            string text = (string.IsNullOrEmpty(name) ? name : "<UNNAMED - HASH: " + name);
            return dueTime == TimeSpan.Zero ? ($"Name: {text}, Repeating interval: {period.TotalMilliseconds}ms") : ($"Name: {text}, IntialDelay: {dueTime.TotalMilliseconds}ms, Repeating: {period.TotalMilliseconds}ms");
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Created new timer");
        }
        this.period = period;
        this.compensateProcessingTime = compensateProcessingTime;
        // An infinite period makes the first firing one-shot; OnTimerCallback schedules each later
        // firing.
        timer = new Timer(OnTimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        // Registered with Anchors; when it runs, it nulls timer under gate, so an in-flight
        // callback sees null and returns instead of re-arming.
        Disposable.Create(delegate
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing timer observable");
            }
            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer: {timer}");
                }
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    private void OnTimerCallback(object state)
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Starting timer callback");
            }
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is no longer actual, skipping the callback processing");
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Stopping the timer");
                }
                // Stopping the timer here keeps any further callback from firing while subscribers
                // are still running.
                timer.Change(-1, -1);
            }
            long timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Sending message to observers");
            }
            // OnNext runs outside the lock here, but each subscriber is wrapped by
            // Synchronize(gate), so delivery still serializes with disposal and re-arming.
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Message has been processed by all observers");
            }
            // The elapsed subscriber time is the stopwatch tick difference divided by ticks per
            // second.
            timeSpan = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is no longer actual, skipping the callback processing");
                    }
                    return;
                }
                // For example, with a period of 1000 ms and handlers taking 300 ms, the next tick
                // is due in 700 ms with compensation or 1000 ms without; handlers slower than the
                // period give 0, which fires at once.
                TimeSpan timeSpan2 = TimeSpan.FromMilliseconds(compensateProcessingTime ? Math.Max(0.0, period.TotalMilliseconds - timeSpan.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Starting the timer for next callback with interval {timeSpan2}");
                }
                // A zero period keeps the timer one-shot until the next callback re-arms it.
                timer.Change(timeSpan2, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Unexpected exception in timer observer", ex);
            }
            // This path skips re-arming, so no further ticks are scheduled after the sequence
            // errors.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Finish timer callback execution. Subscribers processing duration: {timeSpan.TotalMilliseconds:0.00}ms");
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
        // The description is built once, on first use, and then reused by every log line.
        builder.Append(description.Value);
    }
}
