/*
 * Emits an increasing count (0, 1, 2, ...) to subscribers from a one-shot timer that re-arms
 * itself. The first tick fires after the initial delay. Each callback then stops the timer,
 * notifies subscribers and re-arms it for one more shot after the period, optionally minus the
 * time subscribers took. A shared lock ties together the callback, disposal through Anchors and
 * observer notifications, so once the timer is disposed and nulled, no further tick is scheduled
 * or delivered.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;


namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan Interval;
    private readonly bool SubtractExecutionTime;
    private readonly ISubject<long> Subject = new Subject<long>();
    private readonly object sync = new();

    private readonly Lazy<string> DebugString;
    private long index;

    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string timerName, TimeSpan interval, TimeSpan period, bool subtractExecutionTime)
    {
        this.timerName = timerName;
        DebugString = new(() => $"Name: {TimerName}, name: {(string.IsNullOrEmpty(timerName) ? "???" : $"'{timerName}'")}, interval: {(interval == TimeSpan.Zero ? "-" : $"{interval.TotalMilliseconds}ms / {period.TotalMilliseconds}ms")}");

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[Timers] Initializing timer {this}");
        }

        // The constructor's interval is only the first due time; period is what every later re-arm
        // uses.
        Interval = period;
        SubtractExecutionTime = subtractExecutionTime;
            
        // An infinite period makes the timer fire once. RunCallback schedules each following shot
        // itself, so ticks never overlap.
        timer = new Timer(RunCallback, null, interval, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timers] Stopping timer {this}, underlying timer: {timer}");
            }

            // Taking the lock makes disposal wait for any re-arm in progress, and the callback
            // sees the null afterwards.
            lock (sync)
            {
                timer?.Dispose();
                timer = null;
            }

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timers] Timer stopped: {this}");
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void RunCallback(object state)
    {
        var begin = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timers] {this} callback called");
            }

            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Timers] {this}: underlying timer disposed - callback won't run anymore");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timers] {this}: trying to cancel pending callbacks");
                }

                // Stops any shot still pending before subscribers run; if a later step throws, the
                // timer stays stopped.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var beginTimestamp = Stopwatch.GetTimestamp();

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timers] {this}: notifying subscribers");
            }

            Subject.OnNext(index++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timers] {this}: subscribers notified");
            }

            // begin holds the time spent notifying subscribers, which the finally block also
            // reports.
            begin = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - beginTimestamp) / Stopwatch.Frequency);

            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Timers] {this}: underlying timer disposed");
                    }

                    return;
                }

                // Example: with a 1000ms period and subscribers taking 300ms, the next shot is due
                // in 700ms with subtraction, or 1000ms without it. A 1500ms run clamps to 0 and
                // fires at once.
                var adjustDueTimeTime = TimeSpan.FromMilliseconds(SubtractExecutionTime ? Math.Max(0, Interval.TotalMilliseconds - begin.TotalMilliseconds) : Interval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Timers] {this} adjusting underlying timer new due time: {adjustDueTimeTime}");
                }

                // A zero period again makes this a single shot.
                timer.Change(adjustDueTimeTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[Timers] {this} Exception occured", ex);
            }

            // The error ends the subject's sequence, so subscribers receive no later values.
            Subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Timers] {this} execution completed in {begin.TotalMilliseconds}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observers are called under the same lock as disposal and re-arming, so notifications
        // cannot interleave with them.
        return Subject.Synchronize(sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder stb)
    {
        base.FormatToString(stb);
        stb.Append(DebugString.Value);
    }
}
