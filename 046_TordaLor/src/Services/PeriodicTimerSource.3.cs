/*
 * Publishes an increasing tick counter as an observable, driven by a System.Threading.Timer that
 * is always armed as one-shot and rearmed by hand after each tick. Each callback stops the timer
 * under a shared lock, pushes the next index to subscribers, measures how long that took, and then
 * schedules the next callback, optionally shortening the wait by the measured time. The same lock
 * guards disposal and serializes subscriber notifications. Disposal disposes the timer and clears
 * the field, so a null timer tells a pending callback to stop.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class PeriodicTimerSource : DisposableReactiveObject, IObservable<long>
{
    /// <summary>
    /// The wait between the end of one tick and the next; it is shortened by the handler's time
    /// when adjustPeriod is set.
    /// </summary>
    private readonly TimeSpan period;
    private readonly bool adjustPeriod;
    private readonly ISubject<long> ticks;
    /// <summary>
    /// A single lock shared by the tick callback, disposal and the synchronized subscriber path.
    /// </summary>
    private readonly object gate;
    private readonly Lazy<string> description;
    /// <summary>
    /// The next value to emit, starting at 0. Only OnTick touches it, and OnTick never runs twice
    /// at once because the timer is stopped before each emission and rearmed only afterwards.
    /// </summary>
    private long tickIndex;
    /// <summary>
    /// Null once disposal has run; OnTick checks this under the lock both before stopping and
    /// before rearming.
    /// </summary>
    private Timer? timer;
    private readonly string timerName;
    public PeriodicTimerSource(string timerName, TimeSpan dueTime, TimeSpan period, bool adjustPeriod)
    {
        ticks = new Subject<long>();
        gate = new object();
        // Built on first use by FormatToString; when the due time is zero the text leaves it out
        // and shows only the period.
        description = new(() =>
        {
            var text = string.IsNullOrEmpty(timerName) ? timerName : string.Concat(StringResources.GetString(3420), timerName);
            DefaultInterpolatedStringHandler handler;
            if (dueTime == TimeSpan.Zero)
            {
                handler = new DefaultInterpolatedStringHandler(7, 2);
                handler.AppendLiteral(StringResources.GetString(3409));
                handler.AppendFormatted(text);
                handler.AppendLiteral(StringResources.GetString(3564));
                handler.AppendFormatted<double>(period.TotalMilliseconds, StringResources.GetString(3422));
                handler.AppendLiteral(StringResources.GetString(3354));
                return handler.ToStringAndClear();
            }

            handler = new DefaultInterpolatedStringHandler(11, 3);
            handler.AppendLiteral(StringResources.GetString(3409));
            handler.AppendFormatted(text);
            handler.AppendLiteral(StringResources.GetString(3564));
            handler.AppendFormatted<double>(dueTime.TotalMilliseconds, StringResources.GetString(3422));
            handler.AppendLiteral(StringResources.GetString(3180));
            handler.AppendFormatted<double>(period.TotalMilliseconds, StringResources.GetString(3422));
            handler.AppendLiteral(StringResources.GetString(3354));
            return handler.ToStringAndClear();
        });
        this.period = period;
        this.adjustPeriod = adjustPeriod;
        this.timerName = timerName;
        if (Log.IsDebugEnabled)
        {
            var fa = Log;
            var handler = new DefaultInterpolatedStringHandler(21, 1);
            handler.AppendLiteral(StringResources.GetString(3418));
            handler.AppendFormatted<PeriodicTimerSource>(this);
            handler.AppendLiteral(StringResources.GetString(3529));
            fa.Debug(handler.ToStringAndClear());
        }

        // The infinite period makes this first callback fire once after dueTime; OnTick schedules
        // every later one.
        timer = new Timer(OnTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        // Registered with Anchors, so disposing this object disposes the timer. Taking the lock
        // waits for any subscriber call in progress under Synchronize and for any OnTick stop or
        // rearm step, so no rearm can follow the disposal.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                var fa = Log;
                var handler = new DefaultInterpolatedStringHandler(29, 1);
                handler.AppendLiteral(StringResources.GetString(2926));
                handler.AppendFormatted<PeriodicTimerSource>(this);
                handler.AppendLiteral(StringResources.GetString(2912));
                fa.Debug(handler.ToStringAndClear());
            }

            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    TordaLor.Logging.IFluentLog fa = Log;
                    var handler = new DefaultInterpolatedStringHandler(19, 2);
                    handler.AppendLiteral(StringResources.GetString(2926));
                    handler.AppendFormatted<PeriodicTimerSource>(this);
                    handler.AppendLiteral(StringResources.GetString(2141));
                    handler.AppendFormatted<Timer>(timer);
                    fa.Debug(handler.ToStringAndClear());
                }

                timer?.Dispose();
                this.timer = null;
            }
        }).AddTo<IDisposable, IDisposable>(Anchors);
    }

    public string TimerName => timerName;

    private void OnTick(object state)
    {
        // Stays zero if the callback fails before the measurement, and the final debug log then
        // reports zero.
        TimeSpan timeSpan = TimeSpan.Zero;
        long num;
        try
        {
            if (Log.IsDebugEnabled)
            {
                var fa = Log;
                var handler = new DefaultInterpolatedStringHandler(26, 1);
                handler.AppendLiteral(StringResources.GetString(3178));
                handler.AppendFormatted<PeriodicTimerSource>(this);
                handler.AppendLiteral(StringResources.GetString(3104));
                fa.Debug(handler.ToStringAndClear());
            }

            lock (gate)
            {
                // A null timer means disposal already ran, so the tick is dropped without
                // emitting.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        var fa = Log;
                        var handler = new DefaultInterpolatedStringHandler(48, 1);
                        handler.AppendLiteral(StringResources.GetString(3178));
                        handler.AppendFormatted<PeriodicTimerSource>(this);
                        handler.AppendLiteral(StringResources.GetString(2542));
                        fa.Debug(handler.ToStringAndClear());
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    var fa = Log;
                    var handler = new DefaultInterpolatedStringHandler(34, 1);
                    handler.AppendLiteral(StringResources.GetString(3178));
                    handler.AppendFormatted<PeriodicTimerSource>(this);
                    handler.AppendLiteral(StringResources.GetString(13171));
                    fa.Debug(handler.ToStringAndClear());
                }
                // Disables the timer before subscribers run; it stays disabled unless the rearm
                // step below is reached.
                timer.Change(-1, -1);
            }
            num = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                var fa = Log;
                var handler = new DefaultInterpolatedStringHandler(19, 1);
                handler.AppendLiteral(StringResources.GetString(3178));
                handler.AppendFormatted<PeriodicTimerSource>(this);
                handler.AppendLiteral(StringResources.GetString(13141));
                fa.Debug(handler.ToStringAndClear());
            }
            // Emitted outside the gate here, but Synchronize in Subscribe takes the same lock for
            // each observer call.
            ticks.OnNext(this.tickIndex++);
            if (Log.IsDebugEnabled)
            {
                var fa = Log;
                var handler = new DefaultInterpolatedStringHandler(19, 1);
                handler.AppendLiteral(StringResources.GetString(3178));
                handler.AppendFormatted<PeriodicTimerSource>(this);
                handler.AppendLiteral(StringResources.GetString(13073));
                fa.Debug(handler.ToStringAndClear());
            }
            // Elapsed stopwatch ticks divided by Frequency give the seconds spent in subscribers,
            // computed in single-precision float.
            timeSpan = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - num) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                // Disposal may have run while subscribers were handling the tick; returning here
                // leaves the disposed timer unarmed.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        var fa = Log;
                        var handler = new DefaultInterpolatedStringHandler(47, 1);
                        handler.AppendLiteral(StringResources.GetString(3178));
                        handler.AppendFormatted<PeriodicTimerSource>(this);
                        handler.AppendLiteral(StringResources.GetString(13284));
                        fa.Debug(handler.ToStringAndClear());
                    }
                    return;
                }

                // Example with a period of 1000 ms: a 300 ms emission gives 700 ms with
                // adjustPeriod, or 1000 ms without it. A 1500 ms emission clamps to 0, so the next
                // tick is due at once.
                var timeSpan2 = TimeSpan.FromMilliseconds(adjustPeriod ? Math.Max(0.0, period.TotalMilliseconds - timeSpan.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    var fa = Log;
                    var handler = new DefaultInterpolatedStringHandler(37, 2);
                    handler.AppendLiteral(StringResources.GetString(3178));
                    handler.AppendFormatted<PeriodicTimerSource>(this);
                    handler.AppendLiteral(StringResources.GetString(13224));
                    handler.AppendFormatted<TimeSpan>(timeSpan2);
                    fa.Debug(handler.ToStringAndClear());
                }
                // A zero period keeps the timer one-shot; the next OnTick repeats the stop, emit
                // and rearm cycle.
                timer.Change(timeSpan2, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                var fa = Log;
                var handler = new DefaultInterpolatedStringHandler(55, 1);
                handler.AppendLiteral(StringResources.GetString(3178));
                handler.AppendFormatted<PeriodicTimerSource>(this);
                handler.AppendLiteral(StringResources.GetString(13197));
                fa.Warn(handler.ToStringAndClear(), ex);
            }
            // Any exception skips the rearm step, so no more callbacks are scheduled, and
            // subscribers receive the exception as the sequence's error.
            ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                var fa = Log;
                var handler = new DefaultInterpolatedStringHandler(32, 2);
                handler.AppendLiteral(StringResources.GetString(3178));
                handler.AppendFormatted<PeriodicTimerSource>(this);
                handler.AppendLiteral(StringResources.GetString(15576));
                handler.AppendFormatted<double>(timeSpan.TotalMilliseconds, StringResources.GetString(15549));
                handler.AppendLiteral(StringResources.GetString(15501));
                fa.Debug(handler.ToStringAndClear());
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscriber gets its own Synchronize wrapper on the shared gate, so notifications
        // are serialized with disposal and with the timer's stop and rearm steps.
        return this.ticks.Synchronize(this.gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        // Appends the lazily built timing description after the base text.
        builder.Append(description.Value);
    }

    private static readonly TordaLor.Logging.IFluentLog Log = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(PeriodicTimerSource));
}
