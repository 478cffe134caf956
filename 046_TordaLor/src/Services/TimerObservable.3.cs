/*
 * Produces an observable stream of tick counts 0, 1, 2 and so on from a one-shot Timer that is
 * re-armed after every tick instead of firing on a fixed period. Each tick pauses the timer,
 * pushes the counter, measures how long subscribers took and schedules the next tick after the
 * period, optionally minus that time. Disposing the anchors nulls the timer under the shared gate
 * lock, which stops further ticks.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool compensateExecutionTime;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object gate = new object();
    private readonly Lazy<string> timerDescription;
    private long ticks;
    private Timer timer;
    private readonly string timerName;

    public TimerObservable(string timerName, TimeSpan initialDelay, TimeSpan period, bool compensateExecutionTime)
    {
        string BuildTimerName()
        {
            // A null or empty name is kept as is; any other name gets a fixed prefix.
            string text = (string.IsNullOrEmpty(timerName) ? timerName : ("jlrcw" + timerName));
            return ((initialDelay == TimeSpan.Zero) ? $"[t={period.TotalMilliseconds:0}, {text}]" : $"[t={initialDelay.TotalMilliseconds:0}, p={period.TotalMilliseconds:0}, {text}]");
        }

        void DisposeTimer()
        {
            lock (gate)
            {
                Timer existingTimer = timer;
                if (existingTimer != null)
                {
                    existingTimer.Dispose();
                }

                timer = null;
            }
        }

        this.timerName = timerName;
        timerDescription = new Lazy<string>(BuildTimerName);
        this.period = period;
        // An infinite period makes the timer fire once after initialDelay; OnTimerTick re-arms it
        // each time.
        timer = new Timer(OnTimerTick, null, initialDelay, TimeSpan.FromMilliseconds(-1.0));
        this.compensateExecutionTime = compensateExecutionTime;
        System.Reactive.Disposables.Disposable.Create(DisposeTimer).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void OnTimerTick(object state)
    {
        TimeSpan elapsed = TimeSpan.Zero;
        try
        {
            long startTimestamp;
            lock (gate)
            {
                // A null timer means disposal already ran, so this tick is dropped.
                if (timer == null)
                {
                    return;
                }

                timer.Change(-1, -1);
            }

            startTimestamp = Stopwatch.GetTimestamp();
            // If an observer throws, the catch reports it through OnError and the timer is never
            // re-armed, so the stream ends.
            subject.OnNext(ticks++);
            elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startTimestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    return;
                }

                // With compensation, a 100 ms period and a 30 ms handler give a 70 ms delay; a 150
                // ms handler gives 0, so the next tick is due at once.
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(compensateExecutionTime ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                timer.Change(timeSpan, TimeSpan.Zero);
            }
        }
        catch (Exception exception)
        {
            subject.OnError(exception);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscriber is notified while holding the gate lock that disposal also takes, so
        // disposal waits for a running notification.
        return Observable.Synchronize(subject, gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(timerDescription.Value);
    }
}
