/*
 * Exposes a System.Threading.Timer as an observable of tick counts 0, 1, 2, and so on, pushed
 * through a Subject. The timer is always armed as one-shot. Each callback stops it, delivers the
 * next count, measures how long delivery took, and only then re-arms it, so callbacks never
 * overlap. The sync object guards the timer field and is also the gate that Subscribe hands to
 * Synchronize. The disposable added to Anchors disposes the timer under that lock and sets it to
 * null, and the callback checks for null both before and after each delivery.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly TimeSpan interval;
    /// <summary>
    /// When true, delivery time is subtracted from the next wait so ticks stay near a fixed rate.
    /// When false, the full interval starts after delivery ends.
    /// </summary>
    private readonly bool resetOnTick;
    private readonly ISubject<long> source;
    private readonly object sync;
    private readonly Lazy<string> toStringValue;
    /// <summary>
    /// Only the callback increments this, and the one-shot re-arming keeps two callbacks from
    /// running at once.
    /// </summary>
    private long ticksCounter;
    private Timer timer;
    private readonly string name;

    public TimerObservable(string name, TimeSpan dueTime, TimeSpan interval, bool resetOnTick)
    {
        source = new Subject<long>();
        sync = new object();
        toStringValue = new Lazy<string>(
            delegate
            {
                // A null or empty name adds nothing. Otherwise a resource prefix goes before it.
                string arg = (string.IsNullOrEmpty(name) ? name : ResourceStrings.GetString(23705) + name);
                // A zero due time leaves the first delay out of the description.
                if (dueTime == TimeSpan.Zero)
                {
                    return ResourceStrings.GetString(23700) + arg + ResourceStrings.GetString(23707) +
                           interval.TotalMilliseconds.ToString(ResourceStrings.GetString(23698)) +
                           ResourceStrings.GetString(23927);
                }

                return ResourceStrings.GetString(23700) + arg + ResourceStrings.GetString(23707) +
                       dueTime.TotalMilliseconds.ToString(ResourceStrings.GetString(23698)) +
                       ResourceStrings.GetString(23842) +
                       interval.TotalMilliseconds.ToString(ResourceStrings.GetString(23698)) +
                       ResourceStrings.GetString(23927);
            });
        this.name = name;
        if (Log.IsDebugEnabled)
        {
            Log.Debug(ResourceStrings.GetString(23696) + this + ResourceStrings.GetString(23898));
        }

        this.interval = interval;
        this.resetOnTick = resetOnTick;
        // A period of -1 ms means infinite, so the timer fires once after dueTime, and OnTimerTick
        // re-arms it each time.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        Disposable.Create(
                delegate
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(ResourceStrings.GetString(21778) + this + ResourceStrings.GetString(21954));
                    }

                    // Taking sync here means a running callback either finishes its locked step
                    // first or later sees null and stops.
                    object obj = sync;
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(obj, ref lockTaken);
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug(ResourceStrings.GetString(21778) + this + ResourceStrings.GetString(21985) + timer);
                        }

                        if (timer != null)
                        {
                            timer.Dispose();
                        }

                        timer = null;
                    }
                    finally
                    {
                        if (lockTaken)
                        {
                            Monitor.Exit(obj);
                        }
                    }
                })
            .AddTo(Anchors);
    }

    public string TimerName => name;

    private void OnTimerTick(object state)
    {
        TimeSpan elapsed = TimeSpan.Zero;
        try
        {
            long startedAt;
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(21463) + this + ResourceStrings.GetString(28527));
            }

            object obj = sync;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(ResourceStrings.GetString(21463) + this + ResourceStrings.GetString(28433));
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(ResourceStrings.GetString(21463) + this + ResourceStrings.GetString(28634));
                }

                // Stops the timer while subscribers run, so a slow observer cannot trigger a
                // second callback.
                timer.Change(-1, -1);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }

            startedAt = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(21463) + this + ResourceStrings.GetString(25302));
            }

            // This call is not inside the lock above, but each subscription made through Subscribe
            // takes sync while its observer runs, so disposal waits until the delivery finishes.
            source.OnNext(ticksCounter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug(ResourceStrings.GetString(21463) + this + ResourceStrings.GetString(25283));
            }

            elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startedAt) / (float)Stopwatch.Frequency);
            obj = sync;
            lockTaken = false;
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                // Catches disposal that happened during delivery, so a disposed timer is never
                // re-armed.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(ResourceStrings.GetString(21463) + this + ResourceStrings.GetString(25324));
                    }

                    return;
                }

                // For example, with resetOnTick set, an interval of 1000 ms and 300 ms spent
                // delivering gives a 700 ms wait. A delivery longer than the interval clamps the
                // wait to 0, so the next tick fires at once. Without resetOnTick, the wait is
                // always 1000 ms.
                TimeSpan dueTime = TimeSpan.FromMilliseconds(resetOnTick
                    ? Math.Max(0, interval.TotalMilliseconds - elapsed.TotalMilliseconds)
                    : interval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(ResourceStrings.GetString(21463) + this + ResourceStrings.GetString(25469) + dueTime);
                }

                // A zero period disables repeat signaling, which keeps the timer one-shot.
                timer.Change(dueTime, TimeSpan.Zero);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn(ResourceStrings.GetString(21463) + this + ResourceStrings.GetString(25370), ex);
            }

            // An exception thrown while delivering skips the re-arm, so the timer stays stopped
            // and subscribers receive OnError.
            source.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                // Elapsed is still zero if the callback failed or returned before delivery was
                // measured.
                Log.Debug(ResourceStrings.GetString(21463) + this + ResourceStrings.GetString(25572) + elapsed.TotalMilliseconds.ToString(ResourceStrings.GetString(25482)) + ResourceStrings.GetString(25479));
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Uses sync as the gate, so observer calls are serialized with the timer bookkeeping and
        // with disposal.
        return source.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder toStringBuilder)
    {
        base.FormatToString(toStringBuilder);
        // The Lazy builds the description string once, on first use, and reuses it after that.
        toStringBuilder.Append(toStringValue.Value);
    }
}
