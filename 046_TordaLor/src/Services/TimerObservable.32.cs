/*
 * Exposes a System.Threading.Timer as an observable of increasing tick numbers. Each firing
 * disables the timer, pushes the counter to subscribers and then re-arms a one-shot delay, so
 * iterations never overlap. Disposal, registered on Anchors, nulls the timer under the same lock
 * that firings and synchronized subscribers use. This lets an in-flight firing see the disposal
 * and stop instead of re-arming.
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

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly TimeSpan iterationInterval;

    /// <summary>
    /// When true, the next delay is the interval minus the time the callbacks took. When false, the
    /// full interval is waited after callbacks finish.
    /// </summary>
    private readonly bool fixed3Ms;
    /// <summary>
    /// This is touched only on the timer thread, one firing at a time, and the first value emitted
    /// is 0.
    /// </summary>
    private long counter;
    private readonly ISubject<long> callback = new Subject<long>();
    private Timer? timer;
    private readonly object sync = new();
    private readonly Lazy<string> description;
    private readonly string timerName;

    public string TimerName => timerName;

    public TimerObservable(
        string timerName,
        TimeSpan startDelay,
        TimeSpan iterationInterval,
        bool fixed3Ms)
    {
        this.timerName = timerName;
        
        description = new Lazy<string>(() =>
        {
            // An empty or null name stays as it is, so the description then starts with a space.
            var namePart = string.IsNullOrEmpty(timerName) ? timerName : $"TimerName: {timerName}";
            return startDelay == TimeSpan.Zero
                ? $"{namePart} interval {iterationInterval.TotalMilliseconds:F0} ms"
                : $"{namePart} delay {startDelay.TotalMilliseconds:F0} ms, interval {iterationInterval.TotalMilliseconds:F0} ms";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Timer {this} is useless if no start delay is specified");
        }
        
        this.iterationInterval = iterationInterval;

        // An infinite period makes the timer one-shot, and OnTimerFired re-arms it manually after
        // each iteration.
        timer = new Timer(OnTimerFired, null, startDelay, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Disposing observable timer {this}, acquiring lock");
            }

            // The lock makes disposal wait for any firing that is inside a locked section, or for
            // any synchronized observer call.
            lock (sync)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing observable timer {this}, callback: {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);

        this.fixed3Ms = fixed3Ms;
    }

    private void OnTimerFired(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Timer {this} fired");
            }

            lock (sync)
            {
                // A firing that was already queued when disposal ran lands here and exits without
                // emitting.
                if (timer is null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Timer {this}: - exiting, already disposed");
                    }
                    
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Timer {this}: - locked & next iteration disabled");
                }
            
                // Disabling the timer before invoking subscribers stops a slow callback from
                // overlapping the next tick.
                timer.Change(-1, -1);
            }
            
            var start = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Timer {this}: - invoking actions");
            }
            
            // Observers subscribed through Subscribe receive this under the sync lock, via
            // Synchronize.
            callback.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Timer {this}: - all actions invoked");
            }
            
            // Converts raw Stopwatch ticks to seconds by dividing by Stopwatch.Frequency.
            elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - start) / Stopwatch.Frequency);
            
            lock (sync)
            {
                if (timer is null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"Timer {this}: - iteration done (will NOT start next iteration, timer is dead)");
                    }
                    
                    return;
                }
                
                // For example, with an interval of 100 ms and callbacks taking 30 ms, fixed3Ms
                // gives a 70 ms delay. If the callbacks take 150 ms, the delay is clamped to 0 and
                // the timer fires again at once.
                var period = TimeSpan.FromMilliseconds(fixed3Ms ? Math.Max(0, iterationInterval.TotalMilliseconds - elapsed.TotalMilliseconds) : iterationInterval.TotalMilliseconds);
                
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Timer {this}: - iteration done, starting timer again with new delay {period}");
                }
                
                // A zero period again makes this a single firing.
                timer.Change(period, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if(Log.IsWarnEnabled) Log.Warn($"Timer {this} - got exception while executing callback", ex);
            // A throwing subscriber skips the re-arm above, so the timer stays stopped, and the
            // Subject is terminated by OnError.
            callback.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Timer {this} - same iteration took {elapsed.TotalMilliseconds:F3}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Wrapping with Synchronize on the shared lock serialises observer calls with disposal and
        // re-arming.
        return callback.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder sb)
    {
        base.FormatToString(sb);
        // The description is built once on first use and appended after the base object text.
        sb.Append(description.Value);
    }
}
