/*
 * Publishes an increasing tick counter from a threading timer that re-arms itself as a one-shot:
 * each callback stops the timer, pushes the next count to subscribers and then re-arms it for one
 * more firing. A shared gate object serializes the stop and re-arm steps, disposal and every
 * subscriber notification. Because of that gate, disposing waits for any notification in flight,
 * and a callback that finds the timer null stops quietly. With forceSleepPriority, the time spent
 * notifying is subtracted from the next delay; otherwise the gap between ticks is the interval
 * plus the handler time.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class TimerTickSource: DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerTickSource).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool forceSleepPriority;
    private readonly ISubject<long> ElapsedSubject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> stringRepresentation;

    private long ticksCounter;

    private Timer timer;

    public TimerTickSource(string timerName, TimeSpan dueTime, TimeSpan interval, bool forceSleepPriority)
    {
        this.TimerName = timerName;
        stringRepresentation = new Lazy<string>(delegate
        {
            var timerNameToken = string.IsNullOrEmpty(timerName) ? timerName : "Unnamed " + timerName;
            var dueTimeToken = dueTime == TimeSpan.Zero ? "" : $"DueTime: {dueTime.TotalMilliseconds:F2}ms, ";
            var representation = $"[{timerNameToken}, {dueTimeToken}Interval: {interval.TotalMilliseconds:F2}ms]";
            return representation;
        });

        this.forceSleepPriority = forceSleepPriority;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Timer]{this} Preparing timer...");
        }            
        this.interval = interval;
        // A period of -1 makes the first firing a single shot after dueTime; every later firing
        // comes from the re-arm inside TimerTick.
        this.timer = new Timer(TimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        // Disposal clears the timer under the gate, which is how a running or pending TimerTick
        // learns to stop rescheduling.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timer]{this} Disposing timer");
            }
            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer]{this} Disposing {this.timer}");
                }
                this.timer?.Dispose();
                this.timer = null;
            }
        }).AddTo(Anchors);
        return;
            
        void TimerTick(object state)
        {
            var beforeCheckpoint = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer]{this} Timer hit");                        
                }                      
                lock (gate)
                {
                    if (this.timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[Timer]{this} Timer is null on entry"); 
                        }
                        return;
                    }
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Timer]{this} Canceling the timer"); 
                    }
                    
                    // Halts the timer while subscribers run; it is re-armed only after OnNext
                    // returns.
                    this.timer.Change(-1, -1);
                }

                var checkpoint = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer]{this} Sending notification");                        
                }
                this.ElapsedSubject.OnNext(this.ticksCounter++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer]{this} OnNext sent");                        
                }
                // Elapsed notification time, used to shorten the next delay when
                // forceSleepPriority is set and reported in the final debug line.
                beforeCheckpoint = TimeSpan.FromSeconds(((float)(Stopwatch.GetTimestamp() - checkpoint) / Stopwatch.Frequency));
                    
                lock (gate)
                {
                    if (this.timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[Timer]{this} Timer is null on exit"); 
                        }
                        return;
                    }
                    // Example: with a 100 ms interval and 30 ms spent notifying, the next delay is
                    // 70 ms with forceSleepPriority and 100 ms without it; 130 ms spent clamps to
                    // 0, so the tick fires immediately.
                    var nextTimerDue = TimeSpan.FromMilliseconds(this.forceSleepPriority ? Math.Max(0, this.interval.TotalMilliseconds - beforeCheckpoint.TotalMilliseconds) : this.interval.TotalMilliseconds);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Timer]{this} Scheduling timer to fire after {nextTimerDue}");
                    }
                    
                    // A period of zero keeps the timer one-shot, so the next firing again passes
                    // through this stop, notify and re-arm cycle.
                    this.timer.Change(nextTimerDue, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"[Timer]{this} Timer tick error", ex);        
                }             
                // An exception before the re-arm leaves the timer stopped and ends the stream with
                // the error, so no further ticks are published.
                this.ElapsedSubject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer]{this} Invoke completed in {beforeCheckpoint.TotalMilliseconds:F} ms");
                }
            }
        }
    }

    public string TimerName { get; }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscriber's callbacks run while holding the gate, which keeps them from
        // interleaving with disposal or with the timer's stop and re-arm steps.
        return ElapsedSubject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(stringRepresentation.Value);
    }
}
