/*
 * Wraps a System.Threading.Timer as an observable of tick numbers counting up from zero. The first
 * tick comes after the timeout and later ticks come roughly one interval apart. The timer only
 * ever fires once per arming: each Tick disarms it, pushes the next counter value to subscribers,
 * then rearms it, so ticks never overlap even when a subscriber is slow. One lock object guards
 * the Timer reference, subscriber notifications and disposal, and disposal nulls the timer so a
 * late Tick exits quietly.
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

internal sealed class PeriodicTimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(PeriodicTimerObservable).PrepareLogger(null);

    private readonly ISubject<long> subject;
    private readonly object gate;
    private readonly Lazy<string> description;
    /// <summary>
    /// Only Tick changes this, and Tick cannot run twice at once because the timer is disarmed
    /// before each emission.
    /// </summary>
    private long counter;

    public PeriodicTimerObservable(
        string timerName, TimeSpan timeout,
        TimeSpan interval, bool resolutionCorrection)
    {
        subject = new Subject<long>();
        gate = new object();

        // Built on first ToString use. A zero timeout gives a text showing only the interval; any
        // other timeout shows both timeout and interval.
        description = new Lazy<string>(() =>
        {
            // A null or empty name passes through unchanged; any other name gets a fixed text put
            // in front of it.
            var name = string.IsNullOrEmpty(timerName) ? timerName : FormatStrings.nsbqokqifo(36529) + timerName;
            return timeout == TimeSpan.Zero
                ? $"{FormatStrings.nsbqokqifo(46435)}{name}{FormatStrings.nsbqokqifo(36401)}{interval.TotalMilliseconds.ToString(FormatStrings.nsbqokqifo(36541))}{FormatStrings.nsbqokqifo(46429)}"
                : $"{FormatStrings.nsbqokqifo(46435)}{name}{FormatStrings.nsbqokqifo(36401)}{timeout.TotalMilliseconds.ToString(FormatStrings.nsbqokqifo(36541))}{FormatStrings.nsbqokqifo(46954)}{interval.TotalMilliseconds.ToString(FormatStrings.nsbqokqifo(36541))}{FormatStrings.nsbqokqifo(46429)}";
        });
        TimerName = timerName;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{FormatStrings.nsbqokqifo(36124)}{this}{FormatStrings.nsbqokqifo(36837)}");
        }

        Interval = interval;
        ResolutionCorrection = resolutionCorrection;
        // The timer is created disarmed and then started with Change, so the first Tick comes once
        // after the timeout (at once for a zero timeout). A period of -1 ms means the timer never
        // repeats on its own.
        Timer = new Timer(Tick, default, Timeout.InfiniteTimeSpan, TimeSpan.FromMilliseconds(-1));
        Timer.Change(timeout, TimeSpan.FromMilliseconds(-1));

        // Registered with Anchors, so disposing the observable disposes the timer under the gate
        // and clears the reference that Tick checks.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{FormatStrings.nsbqokqifo(45364)}{this}{FormatStrings.nsbqokqifo(45793)}");
            }

            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{FormatStrings.nsbqokqifo(45364)}{this}{FormatStrings.nsbqokqifo(45762)}{Timer}");
                }

                var timerCopy = Timer;
                if (timerCopy != null)
                {
                    timerCopy.Dispose();
                }

                Timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName { get; }

    private TimeSpan Interval { get; }

    private bool ResolutionCorrection { get; }

    private Timer Timer { get; set; }

    private void Tick(object state)
    {
        var stopwatch = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{FormatStrings.nsbqokqifo(36621)}{this}{FormatStrings.nsbqokqifo(36724)}");
            }

            lock (gate)
            {
                if (Timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{FormatStrings.nsbqokqifo(36621)}{this}{FormatStrings.nsbqokqifo(36677)}");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{FormatStrings.nsbqokqifo(36621)}{this}{FormatStrings.nsbqokqifo(34871)}");
                }

                // Disarms the timer under the lock so the rest of this tick runs without another
                // callback starting.
                Timer.Change(-1, -1);
            }

            var start = Stopwatch.GetTimestamp();
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{FormatStrings.nsbqokqifo(36621)}{this}{FormatStrings.nsbqokqifo(34825)}");
                }

                // Emitted outside the lock, but each subscription is synchronised on the same
                // gate, so the notification still waits for any disposal or rearm in progress.
                subject.OnNext(counter++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{FormatStrings.nsbqokqifo(36621)}{this}{FormatStrings.nsbqokqifo(34905)}");
                }
            }

            stopwatch = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - start) / (float)Stopwatch.Frequency);

            lock (gate)
            {
                if (Timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{FormatStrings.nsbqokqifo(36621)}{this}{FormatStrings.nsbqokqifo(35252)}");
                    }

                    return;
                }

                // With correction, the time subscribers took is subtracted from the interval, with
                // a floor of zero. For example, with a 100 ms interval, handlers that took 30 ms
                // rearm after 70 ms, and handlers that took 130 ms rearm at once. Without
                // correction, the full interval is waited after each emission.
                var next = TimeSpan.FromMilliseconds(ResolutionCorrection ? Math.Max(0, Interval.TotalMilliseconds - stopwatch.TotalMilliseconds) : Interval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{FormatStrings.nsbqokqifo(36621)}{this}{FormatStrings.nsbqokqifo(35207)}{next}");
                }

                // A zero period keeps the timer firing once only; the next Tick rearms it again.
                Timer.Change(next, TimeSpan.Zero);
            }

            return;
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{FormatStrings.nsbqokqifo(36621)}{this}{FormatStrings.nsbqokqifo(46867)}", ex);
            }

            // Subscribers receive the error and this tick does not rearm the timer, so ticking
            // stops; if a subscriber's OnNext threw, that exception is the one reported.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                // Elapsed stays zero when the failure happened before it was measured.
                Log.Debug($"{FormatStrings.nsbqokqifo(36621)}{this}{FormatStrings.nsbqokqifo(46920)}{stopwatch.TotalMilliseconds.ToString(FormatStrings.nsbqokqifo(45273))}{FormatStrings.nsbqokqifo(45257)}");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return subject.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder toStringBuilder)
    {
        base.FormatToString(toStringBuilder);
        toStringBuilder.Append(description.Value);
    }
}
