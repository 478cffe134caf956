/*
 * Publishes an increasing counter from a one-shot System.Threading.Timer that is re-armed after
 * each tick, so ticks never overlap. Each callback freezes the timer under the sync lock, pushes
 * the next index through a subject, then re-arms the timer. Disposal clears the timer under the
 * same lock. Both the callback and disposal check for null, so a tick that races with disposal
 * stops instead of rescheduling.
 */
using System;
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;
using Timer = System.Threading.Timer;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly TimeSpan timerDelay;
    private readonly bool waitForCallbackCompleted;
    private readonly ISubject<long> onNexteObserver;
    private readonly object sync;
    private readonly Lazy<string> toString;
    private long idx;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string DisplayName, TimeSpan initialInterval, TimeSpan interval, bool waitForCallbackCompleted)
    {
        onNexteObserver = new Subject<long>();
        sync = new();

        this.timerName = DisplayName;

        // Built lazily for log text. DisplayName "Poll" with intervals 0 and 1000ms gives "(Timer
        // Poll 1000ms)", and with 500 and 1000ms gives "(Timer Poll 500ms→1000ms)". An empty name
        // stays empty.
        toString = new Lazy<string>(() =>
        {
            var name = string.IsNullOrEmpty(DisplayName) ? DisplayName : "Timer " + DisplayName;
            return initialInterval == TimeSpan.Zero
                ? $"({name} {interval.TotalMilliseconds:F0}ms)"
                : $"({name} {initialInterval.TotalMilliseconds:F0}ms→{interval.TotalMilliseconds:F0}ms)";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[SingleTimer.{this}] Creating");
        }
            
        timerDelay = interval;

        // Disposal takes the sync lock, so it waits for a tick that is publishing or re-arming.
        // Setting timer to null tells later callbacks to stop.
        Anchors.Add(Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[SingleTimer.{this}] Disposing timer: {timer}");
            }

            lock (sync)
            {
                timer?.Dispose();
                timer = null;
            }
        }));
            
        // Set before the timer is created, because with a zero initial interval the callback can
        // run on the thread pool before the constructor returns.
        this.waitForCallbackCompleted = waitForCallbackCompleted;
            
        // A period of -1 makes the timer fire only once; OnTimerCallback re-arms it after each
        // tick.
        timer = new Timer(OnTimerCallback, null, initialInterval, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;
        
    private void OnTimerCallback(object state)
    {
        TimeSpan callbackTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[SingleTimer.{this}] Timer event has fired");
            }
                
            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[SingleTimer.{this}] OnTimerCallback return by disposed timer");
                    }

                    return;
                }
                    
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[SingleTimer.{this}] Freezing timer");
                }
                    
                // Freezing keeps the timer from firing again while subscribers are still handling
                // this tick.
                timer.Change(-1, -1);
            }
                
            var startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[SingleTimer.{this}] Published OnNext event to Subject");
            }
                
            // Ticks run one at a time because the timer is frozen, so idx counts 0, 1, 2 in order.
            onNexteObserver.OnNext(idx++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[SingleTimer.{this}] OnNext event is processed by Subject");
            }
                
            callbackTime = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTimestamp) / (double) Stopwatch.Frequency);
               
            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[SingleTimer.{this}] OnTimerCallback return by disposed timer");
                    }
                    return;
                }

                // With waitForCallbackCompleted, the time spent publishing is subtracted. A 1000ms
                // interval with a 300ms callback re-arms for 700ms, and a 1500ms callback clamps
                // to 0 and fires at once. Otherwise the full interval follows the callback.
                var nextTimerInterval = waitForCallbackCompleted ? TimeSpan.FromMilliseconds(Math.Max(0, timerDelay.TotalMilliseconds - callbackTime.TotalMilliseconds)) : timerDelay;
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[SingleTimer.{this}] Restarting timer with interval {nextTimerInterval}");
                }
                    
                // A zero period keeps the timer one-shot.
                timer.Change(nextTimerInterval, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[SingleTimer.{this}] Failure to handle timer event", e);
            }
            // This error ends the subject for every subscriber. Because re-arming was skipped, the
            // timer stays frozen.
            onNexteObserver.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[SingleTimer.{this}] OnTimerCallback executed in {callbackTime.TotalMilliseconds:F0}ms");
            }
        }
    }
        
    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize uses the same sync lock, so observers run while holding it and disposal
        // cannot finish in the middle of their handling.
        return onNexteObserver
            .Synchronize(sync)
            .Subscribe(observer);
    }
        
    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
            
        builder.Append(toString.Value);
    }
}
