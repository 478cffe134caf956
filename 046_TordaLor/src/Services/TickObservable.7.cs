/*
 * Turns a System.Threading.Timer into an IObservable<long> that emits 0, 1, 2, … to subscribers.
 * Each firing pauses the timer, notifies subscribers, then re-arms it as one-shot, so ticks never
 * overlap. The delay can be shortened by how long notification took. A shared gate lock orders
 * disposal, the disposed checks and observer notifications.
 */
using System;
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TickObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();

    private readonly TimeSpan initialInterval;
    private readonly bool isReentreansable;
    private readonly ISubject<long> subject = new Subject<long>();
    /// <summary>
    /// Guards timer and is also passed to Synchronize in Subscribe, so observer calls hold this
    /// lock and DisposeTimer waits for a running notification.
    /// </summary>
    private readonly object gate = new();
    private readonly Lazy<string> toStringFormat;
    /// <summary>
    /// Tick counter, starting at 0. Only the callback touches it, and callbacks never overlap
    /// because the timer is paused while ticks are delivered.
    /// </summary>
    private long tick;
    /// <summary>
    /// Set to null once disposed. The callback treats null as a signal to stop.
    /// </summary>
    private Timer timer;
    private readonly string name;

    public TickObservable(
        string name,
        TimeSpan dueTime,
        TimeSpan interval,
        bool isReentreansable)
    {
        this.name = name;
        // Lazy, so the descriptive name is built only when the object is first formatted.
        toStringFormat = new Lazy<string>(() => BuildName(name, dueTime, interval));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Timer.Ctor] timer {this}");
        }

        this.initialInterval = interval;
        this.isReentreansable = isReentreansable;
        // Infinite period makes this fire once after dueTime. Later firings are scheduled by
        // TimerCallback itself.
        timer = new Timer(TimerCallback, null, dueTime, Timeout.InfiniteTimeSpan);
        Disposable.Create(DisposeTimer)
            .AddTo(Anchors);
    }

    public string TimerName => name;

    private static string BuildName(string name, TimeSpan dueTime, TimeSpan period)
    {
        // An empty or null name adds nothing. Otherwise "#" is prepended. For example, name
        // "poll", zero dueTime and a 500ms period give "Timer#poll 500ms".
        var namePart = string.IsNullOrEmpty(name) ? name : "#" + name;
        if (dueTime == TimeSpan.Zero)
        {
            return $"Timer{namePart} {period.TotalMilliseconds:F0}ms";
        }

        return $"Timer{namePart} {dueTime.TotalMilliseconds:F0}ms:{period.TotalMilliseconds:F0}ms";
    }

    private void DisposeTimer()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Timer.Dispose] {this} -> disposing");
        }

        lock (gate)
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timer.Dispose] {this} -> timer {timer}");
            }

            var disposable = timer;
            if (disposable == null)
            {
                return;
            }

            disposable.Dispose();
            // Nulling under the lock makes any later or in-flight callback see disposal and skip
            // re-arming.
            timer = null;
        }
    }

    private void TimerCallback(object state)
    {
        var executed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timer.TimerCallback] {this} -> notifying subscribers");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Timer.TimerCallback] {this} -> was disposed");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer.TimerCallback] {this} -> disabling further execution while subscribers notified");
                }

                // Pausing first keeps the timer from firing again while subscribers run.
                timer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }

            var start = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timer.TimerCallback] {this} -> notifying subscribers for tick");
            }

            // Delivered outside this method's lock, but Synchronize in Subscribe takes gate around
            // each observer call.
            subject.OnNext(tick++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timer.TimerCallback] {this} -> notified subscribers for tick");
            }

            // Elapsed ticks divided by Stopwatch.Frequency gives seconds spent notifying
            // subscribers.
            executed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - start) / (float) Stopwatch.Frequency);
            lock (gate)
            {
                // Disposal can happen while subscribers run, so it is checked again before
                // re-arming.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Timer.TimerCallback] {this} -> was disposed");
                    }

                    return;
                }

                // When isReentreansable is true, notification time is subtracted from the
                // interval: 1000ms interval minus 300ms executed gives 700ms, and a 1200ms run
                // gives 0. Otherwise the full interval is waited after each notification.
                var dueTime = TimeSpan.FromMilliseconds(isReentreansable ? Math.Max(0, initialInterval.TotalMilliseconds - executed.TotalMilliseconds) : initialInterval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timer.TimerCallback] {this} -> resuming execution, scheduling to execute in (ms): {dueTime}");
                }

                // A zero period makes this a single firing, which keeps the pause and re-arm cycle
                // going one tick at a time.
                timer.Change(dueTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[Timer.TimerCallback] {this} -> got unhandled exception while executing callback", ex);
            }

            // Errors end the subject's sequence. Because the re-arm step was skipped, no further
            // ticks are scheduled.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timer.TimerCallback] {this} -> finished execution, took {executed.TotalMilliseconds:0.##}ms");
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
        builder.Append($"{toStringFormat.Value}");
    }
}
