/*
 * Publishes an increasing tick count (0, 1, 2, …) to subscribers from a thread-pool timer that
 * fires once and is rearmed after each tick, so ticks never overlap. The first tick fires after
 * the given delay. Later ticks wait the full period, or, with actualPeriod, the period minus the
 * handler's run time. A shared lock guards the timer field: disposal sets it to null, and the
 * handler checks it before disarming and again before rearming, so a tick in flight stops cleanly.
 * Subscribers are also notified under that lock.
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
using static System.Math;

namespace TordaLor.Services;

internal sealed class IntervalTicker : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(IntervalTicker).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool actualPeriod;
    private readonly ISubject<long> tickSubject = new Subject<long>();
    private readonly object locker = new();

    private readonly Lazy<string> toStringValue;
    private long tick;
    private Timer timer;

    public IntervalTicker(string name, TimeSpan delay, TimeSpan period, bool actualPeriod)
    {
        toStringValue = new Lazy<string>(() =>
        {
            var timerName = !string.IsNullOrEmpty(name) ? $"Unnamed.{name}" : name;
            return delay == TimeSpan.Zero
                ? $"[{timerName} ({period.TotalMilliseconds:F0}ms)]"
                : $"[{timerName} ({delay.TotalMilliseconds:F0}ms, {period.TotalMilliseconds:F0}ms)]";
        });

        this.actualPeriod = actualPeriod;
        TimerName = name;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating timer {this}");
        }

        this.period = period;
        // A period of -1 ms means the timer fires only once, and TimerHandler rearms it itself.
        timer = new Timer(TimerHandler, null, delay, TimeSpan.FromMilliseconds(-1));
        Disposable
            .Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing {timer}");
                }

                // Checked under the lock so that repeated disposal does nothing and a running
                // handler sees null afterwards.
                lock (locker)
                {
                    if (timer == null)
                    {
                        return;
                    }

                    timer.Dispose();
                    timer = null;
                }
            })
            .AddTo(Anchors);
    }

    public string TimerName { get; }

    private void TimerHandler(object state)
    {
        var runSeconds = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Entering Timer Handler");
            }

            lock (locker)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer was disposed");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disabling timer");
                }

                // Disarmed before notifying, so no further callback is queued while subscribers
                // run.
                timer.Change(-1, -1);
            }

            var exceptionTime = Stopwatch.GetTimestamp();

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Starting execution");
            }

            // Subscribers run synchronously here. An exception they throw reaches the catch, which
            // errors the subject and leaves the timer disarmed, ending the ticks.
            tickSubject.OnNext(tick++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Producing execution completed");
            }

            runSeconds = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - exceptionTime) / (float)Stopwatch.Frequency);

            lock (locker)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer was disposed");
                    }

                    return;
                }

                // Example: a 1000 ms period and a 300 ms run give 700 ms with actualPeriod,
                // otherwise 1000 ms. A 1200 ms run gives 0, so the next tick fires at once.
                var nextTick = TimeSpan.FromMilliseconds(actualPeriod
                    ? Max(0, period.TotalMilliseconds - runSeconds.TotalMilliseconds)
                    : period.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Scheduling next work in {nextTick}");
                }

                // A zero period again makes this a single firing.
                timer.Change(nextTick, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Error during processing", ex);
            }

            tickSubject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Exiting Timer Handler, running time: {runSeconds.TotalMilliseconds:n0} ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize on the same locker serializes observer calls with each other and with
        // disposal, which takes that lock to set the timer to null.
        return tickSubject.Synchronize(locker).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder toStringBuilder)
    {
        base.FormatToString(toStringBuilder);
        toStringBuilder.Append(toStringValue.Value);
    }
}
