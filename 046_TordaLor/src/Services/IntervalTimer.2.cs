/*
 * Publishes an increasing tick counter (0, 1, 2, …) to subscribers through a subject, driven by a
 * System.Threading.Timer that fires once and is re-armed after each tick. Each callback stops the
 * timer, notifies subscribers, then schedules the next tick, so the gap is counted from the end of
 * handling. A shared lock guards the timer reference against disposal and also serializes delivery
 * to subscribers.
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

internal sealed class IntervalTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(IntervalTimer).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool compensateForSlowProcessing;
    private readonly ISubject<long> signal = new Subject<long>();
    private readonly object sync = new();
    private readonly Lazy<string> displayName;
    private long iteration;
    private Timer? timer;
    private readonly string timerName;

    public IntervalTimer(string timerName, TimeSpan startDue, TimeSpan interval, bool compensateForSlowProcessing)
    {
        this.timerName = timerName;
        this.interval = interval;
        this.compensateForSlowProcessing = compensateForSlowProcessing;
        displayName = new Lazy<string>(() =>
        {
            var name = string.IsNullOrEmpty(timerName) ? timerName : "#"+timerName;

            return startDue switch
            {
                { TotalMilliseconds: 0 } => $"[{name}] {interval.TotalMilliseconds} ms",
                _                        => $"[{name}] {startDue.TotalMilliseconds} ms in {interval.TotalMilliseconds} ms"
            };
        });
        // Disposal nulls the timer under the lock, and both checks in the callback run under that
        // lock, so a late callback returns instead of re-arming a disposed timer.
        Disposable.Create(() =>
        {
            lock (sync)
            {
                if (timer == null)
                {
                    return;
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
        // The infinite period makes the first firing one-shot; each later tick is scheduled from
        // the callback.
        timer = new Timer(TimerTickCallback, null, startDue, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void TimerTickCallback(object? state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            lock (sync)
            {
                if (timer == null)
                {
                    return;
                }

                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            
            var startedAt = Stopwatch.GetTimestamp();
            signal.OnNext(iteration++);
            
            elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startedAt)/ Stopwatch.Frequency);
            lock (sync)
            {
                if (timer == null)
                {
                    return;
                }

                // With compensation, time spent in subscribers is subtracted from the interval,
                // floored at zero: a 1000 ms interval with 300 ms of handling gives 700 ms, and
                // 1500 ms of handling gives 0, so the next tick fires at once. A zero period keeps
                // each scheduling one-shot.
                var nextInterval = TimeSpan.FromMilliseconds(compensateForSlowProcessing ? Math.Max(0, interval.TotalMilliseconds - elapsed.TotalMilliseconds) : interval.TotalMilliseconds);
                timer.Change(nextInterval, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            // An exception here, including one thrown by a subscriber, ends the stream with
            // OnError, and the timer is not re-armed.
            signal.OnError(e);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observers are wrapped with the same lock that guards the timer, so delivery is
        // serialized with disposal and rescheduling.
        return signal.Synchronize(sync)
            .Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder sb)
    {
        base.FormatToString(sb);
        sb.Append(displayName.Value);
    }
}
