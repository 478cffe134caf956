/*
 * Produces a sequence of tick numbers 0, 1, 2 and so on from a System.Threading.Timer that fires
 * once and is re-armed after each round of notifications, so ticks never overlap. Each callback
 * stops the timer under the sync lock and pushes the counter to observers. It then measures how
 * long they took and re-arms the timer for the period, or for the period minus that time.
 * Subscribers are served through a Synchronize gate on the same sync object. Disposal sets the
 * timer to null under that lock, which makes any callback in flight return instead of re-arming.
 */
using System;
using System.Diagnostics;
using System.Numerics;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using File = System.IO.File;

namespace TordaLor.Services;

internal sealed class SystemTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(SystemTimer).PrepareLogger();

    private readonly TimeSpan changeInterval;
    private readonly bool shouldSubtractWorkTime;
    private readonly ISubject<long> tick = new Subject<long>();
    private readonly object sync = new();
    /// <summary>
    /// Built on the first ToString call and gives, for example, "(Name: poll, Delay: 200 ms,
    /// Period: 1000 ms)". The delay part is left out when the initial delay is zero, and the name
    /// part is left empty when the name is null or empty.
    /// </summary>
    private readonly Lazy<string> FormattingCache;
    private long counter;
    private Timer queueTimer;
    private readonly string timerName;

    /// <summary>
    /// Creates new repeating, non-overlapping timer.
    /// </summary>
    /// <param name="shouldSubtractWorkTime">Whether the time spent notifying observers is subtracted from the period</param>
    public SystemTimer(string name, TimeSpan initialDelay, TimeSpan period, bool shouldSubtractWorkTime)
    {
        this.shouldSubtractWorkTime = shouldSubtractWorkTime;
        timerName = name;
        
        FormattingCache = new Lazy<string>(() =>
        {
            var prefix = string.IsNullOrEmpty(name) ? name : $"Name: {name}";
            if (initialDelay == TimeSpan.Zero)
            {
                return $"({prefix}, Period: {period.TotalMilliseconds:F0} ms)";
            }

            return $"({prefix}, Delay: {initialDelay.TotalMilliseconds:F0} ms, Period: {period.TotalMilliseconds:F0} ms)";
        });
        
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Creating new timer");
        }

        changeInterval = period;
        // A period of -1 ms makes the first firing happen once, after initialDelay. Every later
        // firing comes from the re-arm step in OnQueueElapsed.
        queueTimer = new Timer(OnQueueElapsed, default, initialDelay, TimeSpan.FromMilliseconds(-1));
        // Runs under sync so it cannot interleave with the suspend or re-arm steps. Setting
        // queueTimer to null is the signal that OnQueueElapsed checks before and after notifying.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing");
            }

            lock (sync)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer: {queueTimer}");
                }

                var q = queueTimer;
                if (q == null)
                {
                    return;
                }

                q.Dispose();
                queueTimer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void OnQueueElapsed(object state)
    {
        var execDuration = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Queue elapsed");
            }

            lock (sync)
            {
                if (queueTimer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is not initialized");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Suspending timer on notification");
                }

                // Stopping the timer before notifying keeps a slow observer from overlapping with
                // the next firing.
                queueTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var execStart = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Notifying observers");
            }

            tick.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Observers notified");
            }
            
            
            // Converts raw Stopwatch ticks to seconds using Stopwatch.Frequency.
            execDuration = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - execStart) / (float)Stopwatch.Frequency);

            lock (sync)
            {
                if (queueTimer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is not initialized after notification was sent");
                    }

                    return;
                }

                // With a 1000 ms period and observers that take 300 ms, the delay is 700 ms when
                // work time is subtracted and 1000 ms otherwise. Observers that take 1200 ms clamp
                // the delay to 0, so the timer fires again at once.
                var delay = TimeSpan.FromMilliseconds(shouldSubtractWorkTime
                    ? Math.Max(0, changeInterval.TotalMilliseconds - execDuration.TotalMilliseconds)
                    : changeInterval.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] resume timer on notification (execution time: {delay})");
                }

                // A zero period keeps the timer firing only once, so the next tick comes only from
                // this re-arm.
                queueTimer.Change(delay, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Unexpected exception", ex);
            }

            // If an observer throws, the re-arm step is skipped, so the timer stays stopped and
            // the subject ends with the error.
            tick.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Ticking took {execDuration.TotalMilliseconds:F4} ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronizing on the shared sync object serializes delivery with the suspend, re-arm and
        // dispose steps, which hold the same lock.
        return tick.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder buf)
    {
        base.FormatToString(buf);
        buf.Append(FormattingCache.Value);
    }
}
