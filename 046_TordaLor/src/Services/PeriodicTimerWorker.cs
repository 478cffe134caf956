/*
 * Runs a one-shot System.Threading.Timer that re-arms itself after each tick and publishes an
 * increasing counter to subscribers. Each tick disarms the timer under syncRoot, pushes the next
 * counter value through the subject so subscriber work runs inside the tick, then schedules the
 * next tick under the same lock. Disposal, registered in Anchors, nulls the timer under that lock,
 * so a tick in flight finds null and stops. Subscribers are served under syncRoot as well.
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

internal sealed class PeriodicTimerWorker : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(PeriodicTimerWorker).PrepareLogger();

    private readonly TimeSpan delay;
    private readonly bool ignoreElapsedTimeForTimer;
    private readonly ISubject<long> iterations = new Subject<long>();
    private readonly object syncRoot = new();
    private readonly Lazy<string> timerNameText;
    private long currentIteration;
    private Timer timer;
    private readonly string name;

    public PeriodicTimerWorker(
        string name,
        TimeSpan timerName, 
        TimeSpan timerPeriod, 
        bool ignoreElapsedTimeForTimer) 
    {
        this.name = name;
        this.timerNameText = new Lazy<string>(() =>
        {
            // With a null or empty name the prefix is that same null or empty value; otherwise it
            // becomes "Timer #" plus the name.
            var prefix = string.IsNullOrEmpty(name) ? name : $"Timer #{name}";
            // timerName is used as the first due time; when it is zero the text leaves out the
            // firstDelay part.
            return timerName == TimeSpan.Zero
                ? $"{prefix}(repeatRe: {timerPeriod.TotalMilliseconds}ms)"
                : $"{prefix}(firstDelay: {timerName.TotalMilliseconds}ms, repeatRe: {timerPeriod.TotalMilliseconds}ms)";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Initializing {this}");
        }
        delay = timerPeriod;
        this.ignoreElapsedTimeForTimer = ignoreElapsedTimeForTimer;

        // A period of -1 makes the timer fire only once, after timerName; each later tick is
        // scheduled by the callback itself.
        timer = new Timer(TimerTickCallback, null, timerName, TimeSpan.FromMilliseconds(-1));

        Disposable.Create(() =>
        {
            Log.Debug(() => $"Disposing {this}, disposing timer in syncronized block");
            lock (syncRoot)
            {
                Log.Debug(() => $"Disposing {this} timer in syncronized block: {timer}");
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => name;

    private void TimerTickCallback(object state)
    {
        var elapsed = TimeSpan.Zero;
        long localIterationNumber;
        
        try
        {
            Log.Debug(() => $"Entering {this} tick callback");

            lock (syncRoot)
            {
                // A null timer means disposal already ran, so the tick does nothing.
                if (timer == null)
                {
                    Log.Debug(() => $"Timer has been disposed, nothing to do ({this})");
                    return;
                }

                Log.Debug(() => $"Changing dueTo to -1 in syncronized block ({this})");
                // Stops any pending fire before the job runs, so a new tick cannot start while
                // subscribers are still handling this one.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            
            localIterationNumber = Stopwatch.GetTimestamp();
            Log.Debug(() => $"Performing scheduled job ({this})");
            // The first tick emits 0. The counter is not locked, but ticks do not overlap because
            // the timer is re-armed only after the job ends.
            iterations.OnNext(currentIteration++);
            Log.Debug(() => $"Completed scheduled job ({this})");
            
            // Converts the Stopwatch tick difference into seconds by dividing by
            // Stopwatch.Frequency.
            elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - localIterationNumber) / Stopwatch.Frequency);
            
            lock (syncRoot)
            {
                if (timer == null)
                {
                    Log.Debug(() => $"Timer has been disposed, nothing to do ({this})");
                    return;
                }

                // With delay 1000ms and a job taking 300ms, the flag set gives a next tick in
                // 700ms; a 1500ms job clamps to 0 and fires at once. With the flag cleared, the
                // wait is always 1000ms after the job ends.
                var timerValue = TimeSpan.FromMilliseconds(ignoreElapsedTimeForTimer ? Math.Max(0, delay.TotalMilliseconds - elapsed.TotalMilliseconds) : delay.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Changing timeout for {this} - to {timerValue}");
                }
                // A zero period keeps the timer one-shot, so the next tick again goes through this
                // callback.
                timer.Change(timerValue, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"Unhandled exception while invoking peroidic task {this}", ex);
            }
            // If an exception is thrown before re-arming, the timer stays stopped, and OnError
            // ends the sequence for every subscriber.
            iterations.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(() => $"Exiting {this} tick callback (elapsed: {elapsed.TotalMilliseconds:F1}ms)");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observer calls take the same lock as rescheduling and disposal.
        return iterations.Synchronize(syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder formattingBuilder)
    {
        base.FormatToString(formattingBuilder);
        formattingBuilder.Append(timerNameText.Value);
    }
}
