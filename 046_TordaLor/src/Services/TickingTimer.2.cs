/*
 * Emits an increasing tick number to subscribers from a one-shot timer that is re-armed only after
 * subscribers have handled the previous tick, so ticks never overlap. The next delay is the fixed
 * interval, or that interval minus the time spent processing. Disposal and re-arming share one
 * lock, and a disposed timer is nulled so that a callback already running stops without re-arming.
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

namespace TordaLor.Services;

internal sealed class TickingTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickingTimer).PrepareLogger();
    private readonly TimeSpan interval;
    private readonly bool subtractProcessDuration;

    /// <summary>
    /// One subject serves every subscriber, and an exception during a tick terminates it with
    /// OnError.
    /// </summary>
    private readonly ISubject<long> subject = new Subject<long>();

    /// <summary>
    /// Guards the timer field and also serializes delivery to observers through Synchronize.
    /// </summary>
    private readonly object timerGateway = new();
    private readonly Lazy<string> toStringValue;
    /// <summary>
    /// Starts at 0, so the first tick emits 0.
    /// </summary>
    private long iteration;
    private Timer timer;

    public TickingTimer(string name, TimeSpan dueTime, TimeSpan timerPeriod, bool subtractProcessDuration)
    {
        TimerName = name;
        toStringValue = new Lazy<string>(() =>
        {
            // A null or empty name is used as is, without the prefix.
            var timerName = string.IsNullOrEmpty(name) ? name : "Timer[" + name;
            if (dueTime == TimeSpan.Zero)
            {
                return $"{timerName}, TimeSpan {timerPeriod.TotalMilliseconds:F0}ms";
            }

            return $"{timerName}, DueTime: {dueTime.TotalMilliseconds:F0}ms, TimeSpan {timerPeriod.TotalMilliseconds:F0}ms";
        });
        Log.Debug(() => $"Creating timer {this}");
        interval = timerPeriod;
        this.subtractProcessDuration = subtractProcessDuration;

        // Nulling the timer under the lock is what makes later callbacks exit instead of
        // re-arming.
        Disposable.Create(() =>
        {
            Log.Debug(() => $"Disposing timer {this}");
            lock (timerGateway)
            {
                Log.Debug(() => $"Disposing timer {this}, current timer: {timer}");
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
        // An infinite period makes the timer fire once; the callback schedules each later tick.
        timer = new Timer(OnTimerExpired, null, dueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName { get; }

    private void OnTimerExpired(object state)
    {
        var stopwatch = TimeSpan.Zero;
        try
        {
            Log.Debug(() => $"{this} processing active timer");
            lock (timerGateway)
            {
                if (timer == null)
                {
                    Log.Debug(() => $"{this} timer is aborted");
                    return;
                }

                Log.Debug(() => $"{this} disabling timer");
                // The timer is paused while subscribers run, so a slow subscriber cannot cause a
                // second concurrent callback.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startupTime = Stopwatch.GetTimestamp();

            Log.Debug(() => $"{this} sending next item in request sequence");
            subject.OnNext(iteration++);
            Log.Debug(() => $"{this} iteration finished");
            // Elapsed time is raw ticks divided by the Stopwatch frequency, giving seconds.
            stopwatch = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startupTime) / (float) Stopwatch.Frequency);
            lock (timerGateway)
            {
                if (timer == null)
                {
                    Log.Debug(() => $"{this} timer is aborted");
                    return;
                }

                // For example, with a 1000 ms interval and 300 ms processing, the next delay is
                // 700 ms. With 1200 ms processing it clamps to 0, so the timer fires at once.
                var goal = subtractProcessDuration
                    ? TimeSpan.FromMilliseconds(Math.Max(0, interval.TotalMilliseconds - stopwatch.TotalMilliseconds))
                    : interval;
                Log.Debug(() => $"{this} resetting timer to {goal}");
                // A zero period keeps the timer one-shot.
                timer.Change(goal, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            Log.Warn(() => $"{this} Unexpected exception while processing timer for Jobs in Queue", ex);
            // If the exception comes before re-arming, the timer stays disabled and ticks stop.
            subject.OnError(ex);
        }
        finally
        {
            Log.Debug(() => $"{this} processing finished in {stopwatch.TotalMilliseconds:F0}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Delivery takes the same lock as disposal and re-arming, so no tick is delivered while
        // the timer is being disposed or changed.
        return subject.Synchronize(timerGateway).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder buffer)
    {
        base.FormatToString(buffer);
        buffer.Append(toStringValue.Value);
    }
}
