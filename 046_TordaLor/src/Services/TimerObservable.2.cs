/*
 * Turns a System.Threading.Timer into an IObservable<long> that emits 0, 1, 2 and so on. The timer
 * is one-shot and re-armed by its own callback. Each tick disarms the timer, pushes the counter to
 * subscribers, measures how long they took, and re-arms the timer. With compensation enabled, that
 * time is subtracted from the interval. Disposal through Anchors nulls the timer under the same
 * mutex the callback checks, so a late tick does nothing.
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
using Observable = System.Reactive.Linq.Observable;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool enableCompensation;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object mutex = new();
    private readonly Lazy<string> signature;
    private long counter;
    private Timer timer;
    private readonly string name;

    public TimerObservable(string name, TimeSpan dueTime, TimeSpan interval, bool enableCompensation)
    {
        signature = new Lazy<string>(delegate
            {
                var timerName = string.IsNullOrEmpty(name) ? name : "<Missed>" + name;
                // For an empty name, a zero dueTime and a 1000 ms interval, the signature is
                // "RepeatingTimer(-1000)".
                var nameStr = dueTime == TimeSpan.Zero ? $"{timerName}-{interval.TotalMilliseconds}" : $"{timerName}-{dueTime.TotalMilliseconds}-{interval.TotalMilliseconds}";
                return $"RepeatingTimer({(nameStr)})";
            }
        );


        Disposable.Create(delegate
            {
                lock (mutex)
                {
                    if (timer == null)
                    {
                        return;
                    }

                    timer.Dispose();
                    timer = null;
                }
            }
        ).AddTo(Anchors);

        // The -1 ms period makes the first firing one-shot after dueTime, and StartTimer schedules
        // every later firing.
        timer = new Timer(StartTimer, null, dueTime, TimeSpan.FromMilliseconds(-1));
        this.name = name;
        this.enableCompensation = enableCompensation;
        this.interval = interval;
    }

    public string TimerName => name;

    private void StartTimer(object timerState)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            lock (mutex)
            {
                if (timer == null)
                {
                    return;
                }

                // This cancels any pending firing while subscribers run, so callbacks never
                // overlap.
                timer.Change(-1, -1);
            }

            var ts = Stopwatch.GetTimestamp();
            // The counter is updated outside the lock because only one callback is active at a
            // time.
            subject.OnNext(counter++);
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - ts) / (float)Stopwatch.Frequency);
            lock (mutex)
            {
                if (timer == null)
                {
                    return;
                }

                // With a 1000 ms interval and a 300 ms subscriber time, compensation gives 700 ms.
                // At 1200 ms it clamps to 0 and the timer fires at once.
                var nextTimer = TimeSpan.FromMilliseconds(enableCompensation ? Math.Max(0, interval.TotalMilliseconds - elapsed.TotalMilliseconds) : interval.TotalMilliseconds);
                // A zero period keeps the timer one-shot, so the next callback must re-arm it
                // again.
                timer.Change(nextTimer, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            // An exception thrown by a subscriber or by the timer ends the stream with OnError,
            // and the timer is not re-armed.
            subject.OnError(ex);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscription delivers its notifications under the mutex, so disposal waits for any
        // delivery in progress.
        return subject.Synchronize(mutex).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder fmt)
    {
        base.FormatToString(fmt);
        fmt.Append(signature.Value);
    }
}
