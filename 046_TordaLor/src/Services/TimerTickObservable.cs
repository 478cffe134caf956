/*
 * Turns a System.Threading.Timer into an IObservable<long> that emits a counter, starting at 0,
 * once per tick. The timer is one-shot. Each callback stops it, pushes the next counter value
 * through a Subject, times how long the subscribers took, then re-arms it for the period,
 * optionally minus that time. One lock object guards the timer reference and also serializes
 * delivery to each subscriber through Synchronize. Disposal, registered in Anchors, nulls the
 * timer under that lock, and a running or later callback that sees null stops without re-arming.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerTickObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerTickObservable).PrepareLogger();
    /// <summary>
    /// This is the gap from the end of one tick to the next firing; it comes from timerPeriod, not
    /// dueTime.
    /// </summary>
    private readonly TimeSpan timeout;
    /// <summary>
    /// When true, the time spent delivering a tick is subtracted from the period, so ticks keep
    /// closer to a fixed cadence.
    /// </summary>
    private readonly bool adjustSleepTimeSubtractCurrentDuration;
    /// <summary>
    /// With a plain Subject, a tick reaches only observers subscribed at that moment and nothing is
    /// replayed; after OnError it stops delivering.
    /// </summary>
    private readonly ISubject<long> timerSource = new Subject<long>();
    /// <summary>
    /// Disposal, both phases of the callback and every subscription wrapped by Synchronize share
    /// this lock. That lets disposal wait for a notification in progress.
    /// </summary>
    private readonly object sync = new object();
    /// <summary>
    /// It is built only on first use, so the formatting cost is paid only when the object is
    /// printed.
    /// </summary>
    private readonly Lazy<string> stringRepresentation;
    /// <summary>
    /// Only the callback increments this. Because the timer is stopped during a tick and re-armed
    /// after it, callbacks do not overlap.
    /// </summary>
    private long timerCounter;
    /// <summary>
    /// Disposal sets this to null under sync, and the callback tests it under the same lock to tell
    /// a stopped observable.
    /// </summary>
    private Timer timer;

    [UsedImplicitly]
    public string TimerName { get; }

    public TimerTickObservable(string name, TimeSpan dueTime, TimeSpan
        timerPeriod, bool adjustSleepTimeSubtractCurrentDuration)
    {
        TimerName = name;
        // The text holds the name, a resource prefix added only when the name is non-empty, the
        // due time in ms only when it is non-zero, and the period in ms.
        stringRepresentation = new Lazy<string>(delegate
        {
            string arg = string.IsNullOrEmpty(name) ? name : ResourceStrings.GetString(35473) + name;
            DefaultInterpolatedStringHandler defaultInterpolatedStringHandler;
            if (dueTime == TimeSpan.Zero)
            {
                defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(7, 2);
                defaultInterpolatedStringHandler.AppendLiteral(ResourceStrings.GetString(35790));
                defaultInterpolatedStringHandler.AppendFormatted(arg);
                defaultInterpolatedStringHandler.AppendLiteral(ResourceStrings.GetString(35773));
            }
            else
            {
                defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(11, 3);
                defaultInterpolatedStringHandler.AppendLiteral(ResourceStrings.GetString(35790));
                defaultInterpolatedStringHandler.AppendFormatted(arg);
                defaultInterpolatedStringHandler.AppendLiteral(ResourceStrings.GetString(35773));
                defaultInterpolatedStringHandler.AppendFormatted(dueTime.TotalMilliseconds, ResourceStrings.GetString(35825));
                defaultInterpolatedStringHandler.AppendLiteral(ResourceStrings.GetString(35786));
            }

            defaultInterpolatedStringHandler.AppendFormatted(timerPeriod.TotalMilliseconds, ResourceStrings.GetString(35825));
            defaultInterpolatedStringHandler.AppendLiteral(ResourceStrings.GetString(35573));
            return defaultInterpolatedStringHandler.ToStringAndClear();
        });

        // Formatting this can reach FormatToString, which reads stringRepresentation, so the lazy
        // value has to be assigned before this point.
        if (Log.IsDebugEnabled)
        {
            DefaultInterpolatedStringHandler messageBuilder = new DefaultInterpolatedStringHandler(21, 1);
            messageBuilder.AppendLiteral(ResourceStrings.GetString(35312));
            messageBuilder.AppendFormatted(this);
            messageBuilder.AppendLiteral(ResourceStrings.GetString(35143));
            Log.Debug(messageBuilder.ToStringAndClear());
        }

        timeout = timerPeriod;
        this.adjustSleepTimeSubtractCurrentDuration = adjustSleepTimeSubtractCurrentDuration;
        // An infinite (-1 ms) period makes the first firing one-shot after dueTime; TimerCallback
        // re-arms it after each tick.
        timer = new Timer(TimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        // Because the hook nulls the field under sync, a callback already past its first check
        // still sees null at its second check and does not re-arm.
        ObjectExtensions.AddTo(Disposable.Create(delegate
        {
            DefaultInterpolatedStringHandler messageBuilder;
            if (Log.IsDebugEnabled)
            {
                messageBuilder = new DefaultInterpolatedStringHandler(29, 1);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(36257));
                messageBuilder.AppendFormatted(this);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(36229));
                Log.Debug(messageBuilder.ToStringAndClear());
            }

            lock (sync)
            {
                if (Log.IsDebugEnabled)
                {
                    IFluentLog Log = TimerTickObservable.Log;
                    messageBuilder = new DefaultInterpolatedStringHandler(19, 2);
                    messageBuilder.AppendLiteral(ResourceStrings.GetString(36257));
                    messageBuilder.AppendFormatted(this);
                    messageBuilder.AppendLiteral(ResourceStrings.GetString(36340));
                    messageBuilder.AppendFormatted(timer);
                    Log.Debug(messageBuilder.ToStringAndClear());
                }

                // The null-conditional lets the hook run a second time without failing.
                timer?.Dispose();
                timer = null;
            }
        }), Anchors);
    }

    /// <summary>
    /// Runs on a thread-pool thread per tick. It stops the timer under sync (or returns if
    /// disposed), emits the counter, times the emission, then re-arms under sync (or returns if
    /// disposed by then).
    /// </summary>
    private void TimerCallback(object state)
    {
        // It starts at zero, so the finally block reports 0 ms when the method leaves before the
        // measurement.
        TimeSpan timeSpan = TimeSpan.Zero;
        DefaultInterpolatedStringHandler messageBuilder;
        try
        {
            if (Log.IsDebugEnabled)
            {
                messageBuilder = new DefaultInterpolatedStringHandler(26, 1);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(35366));
                messageBuilder.AppendFormatted(this);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(35362));
                Log.Debug(messageBuilder.ToStringAndClear());
            }

            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        messageBuilder = new DefaultInterpolatedStringHandler(48, 1);
                        messageBuilder.AppendLiteral(ResourceStrings.GetString(35366));
                        messageBuilder.AppendFormatted(this);
                        messageBuilder.AppendLiteral(ResourceStrings.GetString(35351));
                        Log.Debug(messageBuilder.ToStringAndClear());
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    messageBuilder = new DefaultInterpolatedStringHandler(34, 1);
                    messageBuilder.AppendLiteral(ResourceStrings.GetString(35366));
                    messageBuilder.AppendFormatted(this);
                    messageBuilder.AppendLiteral(ResourceStrings.GetString(45166));
                    Log.Debug(messageBuilder.ToStringAndClear());
                }

                // Disabling the timer while observers run means a slow observer cannot cause an
                // overlapping tick.
                timer.Change(-1, -1);
            }

            long timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                messageBuilder = new DefaultInterpolatedStringHandler(19, 1);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(35366));
                messageBuilder.AppendFormatted(this);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(45388));
                Log.Debug(messageBuilder.ToStringAndClear());
            }

            // The call is not wrapped in the lock here; each subscription made through Subscribe
            // takes sync itself. An exception thrown by an observer falls through to the catch
            // below.
            timerSource.OnNext(timerCounter++);
            if (Log.IsDebugEnabled)
            {
                messageBuilder = new DefaultInterpolatedStringHandler(19, 1);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(35366));
                messageBuilder.AppendFormatted(this);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(45401));
                Log.Debug(messageBuilder.ToStringAndClear());
            }

            // Dividing the elapsed ticks by Stopwatch.Frequency gives seconds. For example, 30,000
            // ticks at 10,000,000 per second is 0.003 s, or 3 ms.
            timeSpan = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);
            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        messageBuilder = new DefaultInterpolatedStringHandler(47, 1);
                        messageBuilder.AppendLiteral(ResourceStrings.GetString(35366));
                        messageBuilder.AppendFormatted(this);
                        messageBuilder.AppendLiteral(ResourceStrings.GetString(45785));
                        Log.Debug(messageBuilder.ToStringAndClear());
                    }

                    return;
                }

                // Example: a 100 ms period and a 30 ms emission give 70 ms with adjustment and 100
                // ms without. A 150 ms emission is clamped to 0, so the next tick fires at once.
                TimeSpan timeSpan2 =
                    TimeSpan.FromMilliseconds((adjustSleepTimeSubtractCurrentDuration == true)
                        ? (Math.Max(0.0, timeout.TotalMilliseconds - timeSpan.TotalMilliseconds))
                        : timeout.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    messageBuilder = new DefaultInterpolatedStringHandler(37, 2);
                    messageBuilder.AppendLiteral(ResourceStrings.GetString(35366));
                    messageBuilder.AppendFormatted(this);
                    messageBuilder.AppendLiteral(ResourceStrings.GetString(45578));
                    messageBuilder.AppendFormatted(timeSpan2);
                    Log.Debug(messageBuilder.ToStringAndClear());
                }

                // A zero period keeps the timer one-shot, so the next firing again waits for this
                // callback to re-arm it.
                timer.Change(timeSpan2, TimeSpan.Zero);
                return;
            }
        }
        catch (Exception ex)
        {
            // Any exception, including an observer's, is logged and forwarded as OnError. The
            // timer is left disarmed, so ticks end.
            if (Log.IsWarnEnabled)
            {
                messageBuilder = new DefaultInterpolatedStringHandler(55, 1);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(35366));
                messageBuilder.AppendFormatted(this);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(46053));
                Log.Warn(messageBuilder.ToStringAndClear(), ex);
            }

            timerSource.OnError(ex);
            return;
        }
        finally
        {
            // This runs on every path, including the early returns, and logs the measured
            // duration.
            if (Log.IsDebugEnabled)
            {
                IFluentLog Log = TimerTickObservable.Log;
                messageBuilder = new DefaultInterpolatedStringHandler(32, 2);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(35366));
                messageBuilder.AppendFormatted(this);
                messageBuilder.AppendLiteral(ResourceStrings.GetString(45946));
                messageBuilder.AppendFormatted(timeSpan.TotalMilliseconds, ResourceStrings.GetString(45916));
                messageBuilder.AppendLiteral(ResourceStrings.GetString(46234));
                Log.Debug(messageBuilder.ToStringAndClear());
            }
        }
    }

    /// <summary>
    /// Wrapping each observer with Synchronize on sync means its calls run under the lock that
    /// guards the timer. Because the lock is reentrant, an observer can still dispose this from
    /// inside OnNext.
    /// </summary>
    public IDisposable Subscribe(IObserver<long> observer)
    {
        return timerSource.Synchronize(sync).Subscribe(observer);
    }

    /// <summary>
    /// The lazily built name, due time and period text is appended after the base output.
    /// </summary>
    protected override void FormatToString(ToStringBuilder stringBuilder)
    {
        base.FormatToString(stringBuilder);
        stringBuilder.Append(stringRepresentation.Value);
    }
}
