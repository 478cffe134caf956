/*
 * Publishes an increasing tick count from a one-shot System.Threading.Timer that is re-armed after
 * each tick, so ticks never overlap. Each callback pauses the timer under gate, pushes the next
 * index through the subject and measures how long that took. It then re-arms for the full period,
 * or for the period minus that time when compensation is on. Subscribers are synchronized on the
 * same gate, and disposal nulls the timer under it. A callback that races with disposal therefore
 * sees null and returns, and an exception is passed to subscribers as OnError.
 */
using System;
using System.Diagnostics;
using System.Reactive;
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

    private readonly TimeSpan period;

    private readonly bool compensateForElapsedTime;

    private readonly ISubject<long> subject;

    private readonly object gate;

    private readonly Lazy<string> displayName;

    /// <summary>
    /// Only OnTimerTick changes this, and the timer is paused during each publish, so indexes go 0,
    /// 1, 2 with no gaps or repeats.
    /// </summary>
    private long tickIndex;

    private Timer timer;

    private readonly string timerName;

    public TickObservable(string name, TimeSpan dueTime, TimeSpan period, bool compensateForElapsedTime)
    {
        subject = new global::System.Reactive.Subjects.Subject<long>();
        gate = new object();
        timerName = name;
        // The constructor's debug log calls ToString before the period is assigned. The lambda
        // uses the captured parameters, not the fields, so the text is right even then.
        displayName = new Lazy<string>(() => BuildDisplayName(name, dueTime, period));
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Created {this}");
        }

        this.period = period;
        this.compensateForElapsedTime = compensateForElapsedTime;
        // An infinite (-1 ms) period makes the timer fire once after dueTime, and OnTimerTick
        // re-arms it after each tick.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        // Disposing this object through Anchors stops the timer.
        Disposable.Create(DisposeTimer).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void OnTimerTick(object state)
    {
        var zero = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - enter");
            }

            lock (gate)
            {
                // Null means DisposeTimer already ran, though this callback was queued before it
                // did.
                if (timer is null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} - Ignored callback as timer is already disposed");
                    }
                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - pausing timer");
                }

                timer.Change(-1, -1);
            }

            var timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - Publishing tick");
            }

            // Observers receive this through Synchronize on gate, so delivery is serialized with
            // pausing, re-arming and disposal.
            subject.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - Published tick");
            }

            zero = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                if (timer is null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} - Ignored callback as timer is already disposed");
                    }
                    return;
                }

                // With compensation, a 1000 ms period and 300 ms spent publishing give a 700 ms
                // delay. A 1200 ms publish is clamped to 0 and fires again at once.
                var dueTime = TimeSpan.FromMilliseconds(compensateForElapsedTime
                                                            ? Math.Max(0.0, period.TotalMilliseconds - zero.TotalMilliseconds)
                                                            : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - restarting timer, dueTime: {dueTime}");
                }

                // With a zero period, Timer fires once after dueTime, which keeps the re-arm
                // one-shot.
                timer.Change(dueTime, TimeSpan.Zero);
            }
        }
        catch (Exception exception)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{this} - exception occured", exception);
            }

            // The timer stays paused after an exception here, so subscribers get no further ticks.
            subject.OnError(exception);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - exit, elapsed time: {zero.TotalMilliseconds:F2}");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return Observable.Synchronize(subject, gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(displayName.Value);
    }

    private static string BuildDisplayName(string name, TimeSpan dueTime, TimeSpan period)
    {
        var text = string.IsNullOrEmpty(name) ? name : "" + name;
        // A zero due time gives e.g. "name, periodic: 1000.00ms"; otherwise e.g. "name, initial:
        // 500.00ms (due: 1000.00ms)".
        if (dueTime == TimeSpan.Zero)
        {
            return $"{text}, periodic: {period.TotalMilliseconds:F2}ms";
        }

        return $"{text}, initial: {dueTime.TotalMilliseconds:F2}ms " + $"("
                                                                     + $"due: {period.TotalMilliseconds:F2}ms" + ")";
    }

    private void DisposeTimer()
    {
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Disposing {this}");
        }

        var obj       = gate;
        var lockTaken = false;
        try
        {
            // This is the expanded form of lock: gate is released in finally only if it was
            // actually acquired.
            Monitor.Enter(obj, ref lockTaken);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - timer: {timer}");
            }

            var currentTimer = timer;
            // A second disposal finds null and returns, so repeated disposal does nothing.
            if (currentTimer is null)
            {
                return;
            }

            currentTimer.Dispose();
            timer = null;
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(obj);
            }
        }
    }
}
