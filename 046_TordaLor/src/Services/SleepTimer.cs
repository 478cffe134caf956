/*
 * Emits an increasing counter to subscribers on a self-rearming one-shot timer. Each callback
 * disables the timer, pushes the next counter value through the subject, then re-arms it for the
 * next run. timerSync is shared by the callback, disposal and the synchronized subscription, so
 * disposal waits for an in-flight notification and a null timer tells the callback to stop.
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

internal sealed class SleepTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(SleepTimer).PrepareLogger();
    
    private readonly TimeSpan dueTime;
    private readonly bool neverFreeze;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object timerSync = new();
    private readonly Lazy<string> toStringValue;
    private long counter;
    private Timer timer;
    private readonly string name;

    public SleepTimer(string name, TimeSpan initialDueTime, TimeSpan dueTime, bool neverFreeze)
    {
        this.name = name;
        // Built lazily so the text used in ToString and log lines is formatted once, on first use.
        toStringValue = new Lazy<string>(() =>
        {
            var formatted = string.IsNullOrEmpty(name) ? name : $"Unnamed(T)-{name}";

            return initialDueTime == TimeSpan.Zero
                ? $"[{formatted}] Repeating time span: {dueTime.TotalMilliseconds:F0}ms"
                : $"[{formatted}] Initial time span: {initialDueTime.TotalMilliseconds:F0}ms, Repeating time span: {dueTime.TotalMilliseconds:F0}ms";
        });
        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Initializing timer");
        this.dueTime = dueTime;
        this.neverFreeze = neverFreeze;
        // An infinite period makes the timer fire once; the handler re-arms it after subscribers
        // finish, so callbacks never overlap.
        timer = new Timer(TimerHandler, null, initialDueTime, Timeout.InfiniteTimeSpan);
        // Nulling the timer under the lock is what both null checks in TimerHandler look for.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer subscription");

            lock (timerSync)
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer {timer}");
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => name;
    
    private void TimerHandler(object obj)
    {
        var executionTime = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Action callback");
            lock (timerSync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Callback timer was disposed");
                    return;
                }
                    
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disabling timer");
                    
                // Stops any pending fire while subscribers run.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
                    
            var startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] pushing notification to subscribers");

            // Counter starts at 0 and only changes here, one callback at a time.
            subject.OnNext(counter++);
                    
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] notification completed");
            // Stopwatch ticks divided by Frequency give elapsed seconds.
            executionTime = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTimestamp) / (float) Stopwatch.Frequency);
            
            lock (timerSync)
            {
                // Disposal can happen while OnNext runs, so the timer is checked again before
                // re-arming.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Action callback was disposed");
                    return;
                }
                // With neverFreeze and dueTime 1000ms, a 300ms notification re-arms in 700ms and a
                // 1500ms one in 0ms; otherwise the full 1000ms is waited after the notification
                // ends.
                var changeToValue = TimeSpan.FromMilliseconds(neverFreeze ? Math.Max(0, dueTime.TotalMilliseconds - executionTime.TotalMilliseconds) : dueTime.TotalMilliseconds);

                if (Log.IsDebugEnabled) Log.Debug($"[{this}] changing timer to execute in {changeToValue}");
                // A zero period keeps the timer one-shot for the next cycle.
                timer.Change(changeToValue, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[{this}] Callback action threw an exception", ex);
            // A subscriber exception skips re-arming and terminates the subject, so ticking stops.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] callback execution took {executionTime.TotalMilliseconds:F4}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize delivers each notification while holding timerSync, so subscriber code runs
        // under the same lock that disposal takes.
        return subject.Synchronize(timerSync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder toStringBuilder)
    {
        base.FormatToString(toStringBuilder);

        toStringBuilder.Append(toStringValue.Value);
    }
}
