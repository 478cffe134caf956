/*
 * Publishes a counter 0, 1, 2 and so on as an observable, with the first tick after firstInterval
 * and later ticks spaced by interval. The thread-pool timer is used as a one-shot: each callback
 * disarms it, runs the subscribers synchronously, and then rearms it, so ticks never overlap. One
 * lock guards the timer field against disposal, which sets it to null, and also serializes
 * notifications to subscribers.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly TimeSpan _interval;
    private readonly bool _keepDuration;
    private readonly Subject<long> _onTimer = new();
    private readonly object _sync = new();
    /// <summary>
    /// Built only when ToString output is first needed.
    /// </summary>
    private readonly Lazy<string> friendlyNameLazyString;
    private long eventCycle;
    private Timer? Timer;
    private readonly string? _timerName;

    public TimerObservable(
        [CanBeNull] string timerName,
        TimeSpan firstInterval,
        TimeSpan interval,
        bool keepDuration)
    {
        _timerName = timerName;
        // Created unarmed and started below, once the fields the callback reads are set. Infinite
        // period makes the timer fire once; the callback schedules each following tick.
        Timer = new Timer(ExecuteTimerCallback, null, System.Threading.Timeout.InfiniteTimeSpan, System.Threading.Timeout.InfiniteTimeSpan);
        _interval = interval;
        friendlyNameLazyString = new Lazy<string>(() =>
        {
            // A null or empty name is used as it is, without the prefix.
            var str1 = string.IsNullOrEmpty(timerName) ? timerName : ResourceStrings.GetString(22751) + timerName;
            // A zero first interval shows only the repeat interval; otherwise both intervals are
            // shown.
            return firstInterval == TimeSpan.Zero
                ? $"{ResourceStrings.GetString(22909)}{str1}{ResourceStrings.GetString(22906)}{interval.TotalMilliseconds.ToString(ResourceStrings.GetString(22809))}{ResourceStrings.GetString(22905)}"
                : $"{ResourceStrings.GetString(22909)}{str1}{ResourceStrings.GetString(22906)}{firstInterval.TotalMilliseconds.ToString(ResourceStrings.GetString(22809))}{ResourceStrings.GetString(22855)}{interval.TotalMilliseconds.ToString(ResourceStrings.GetString(22809))}{ResourceStrings.GetString(22905)}";
        });
        _keepDuration = keepDuration;
        Timer.Change(firstInterval, System.Threading.Timeout.InfiniteTimeSpan);
        // Registered on Anchors; when run, it disposes the timer and clears the field under the
        // lock, so a callback already running sees null and returns instead of rearming.
        Disposable.Create(() =>
            {
                lock (_sync)
                {
                    if ((Timer != null ? 0 : 1) != 0)
                        return;
                    Timer.Dispose();
                    Timer = null;
                }
            })
            .AddTo<IDisposable, IDisposable>(Anchors);
    }

    public string TimerName => _timerName;

    private void ExecuteTimerCallback([CanBeNull] object state)
    {
        TimeSpan handlingTime = TimeSpan.Zero;
        try
        {
            long startTimestamp;
            lock (_sync)
            {
                var timer = Timer;
                if (timer == null)
                    return;
                timer.Change(-1, -1);
            }
            startTimestamp = Stopwatch.GetTimestamp();

            // Subscribers run synchronously here, so handlingTime measures how long they all take.
            _onTimer.OnNext(eventCycle++);

            handlingTime = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startTimestamp) / Stopwatch.Frequency);
            lock (_sync)
            {
                var timer = Timer;
                if (timer == null)
                {
                    return;
                }

                // With keepDuration, the handling time is subtracted so that ticks start one
                // interval apart: with an interval of 1000 ms, 300 ms of handling gives a 700 ms
                // wait, and 1200 ms of handling gives 0, which fires at once. Without
                // keepDuration, the wait is the full interval counted from when handling ends.
                var dueTime = TimeSpan.FromMilliseconds(_keepDuration
                    ? Math.Max(0.0, _interval.TotalMilliseconds - handlingTime.TotalMilliseconds)
                    : _interval.TotalMilliseconds);
                timer.Change(dueTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one thrown by a subscriber, ends the sequence with OnError
            // and skips the rearm, so no further ticks fire.
            _onTimer.OnError(ex);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronizing on the same lock makes each notification hold it, so disposal waits for
        // any notification already in progress.
        return _onTimer.Synchronize(_sync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(friendlyNameLazyString.Value);
    }
}
