/*
 * Exposes a timer as an observable that pushes a rising tick index, starting at zero, to
 * subscribers. The timer is always armed one-shot: each callback stops it under the gate lock,
 * emits the next index, then re-arms it for the period, minus the callback's own run time when
 * compensation is on. Disposal takes the same lock and nulls the timer, and the callback checks
 * for that both before emitting and before re-arming. Subscribers are notified through the same
 * gate, so emission and disposal exclude each other.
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

internal sealed class PeriodicTimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(PeriodicTimerObservable).PrepareLogger();

    private readonly TimeSpan period;

    private readonly bool compensateForExecutionTime;

    private readonly ISubject<long> ticks = new Subject<long>();

    private readonly object gate = new();

    /// <summary>
    /// Built only on first ToString, so constructing the timer does not format the text.
    /// </summary>
    private readonly Lazy<string> description;

    private long tickIndex;

    private Timer timer;

    private readonly string timerName;

    public PeriodicTimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool compensateForExecutionTime)
    {
        description = new Lazy<string>(() =>
        {
            // The resource text is prefixed only when the name is non-empty; a null or empty name
            // is used as it stands.
            string prefix = string.IsNullOrEmpty(name)
                ? name
                : $"{StringResources.bcffcerufo(12101)}{name}";
            if (dueTime == TimeSpan.Zero)
                return
                    $"{StringResources.bcffcerufo(8343)}{prefix}{StringResources.bcffcerufo(8444)}{period.TotalMilliseconds.ToString(StringResources.bcffcerufo(8420))}{StringResources.bcffcerufo(8403)}";
            return
                $"{StringResources.bcffcerufo(8343)}{prefix}{StringResources.bcffcerufo(8444)}{dueTime.TotalMilliseconds.ToString(StringResources.bcffcerufo(8420))}{StringResources.bcffcerufo(8295)}{period.TotalMilliseconds.ToString(StringResources.bcffcerufo(8420))}{StringResources.bcffcerufo(8403)}";
        });
        if (Log.IsDebugEnabled)
            Log.Debug(
                $"{StringResources.bcffcerufo(11809)}{this}{StringResources.bcffcerufo(11897)}");
        this.period = period;
        timerName = name;
        this.compensateForExecutionTime = compensateForExecutionTime;
        // A period of -1 ms means the timer fires once after dueTime; OnTimerTick re-arms it for
        // each later tick.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"{StringResources.bcffcerufo(8688)}{this}{StringResources.bcffcerufo(8503)}");
            object obj;
            lock (obj = gate)
            {
                if (Log.IsDebugEnabled)
                    Log.Debug($"{StringResources.bcffcerufo(8688)}{this}{StringResources.bcffcerufo(8556)}{timer}");
                // Nulling the timer inside the lock is what the callback's two null checks detect,
                // so a tick that is already running after disposal neither emits nor re-arms.
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(base.Anchors);
    }

    public string TimerName => timerName;

    private void OnTimerTick(object state)
    {
        TimeSpan elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
                Log.Debug(
                    $"{StringResources.bcffcerufo(12073)}{this}{StringResources.bcffcerufo(12075)}");
            object obj;
            lock (obj = gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug(
                            $"{StringResources.bcffcerufo(12073)}{this}{StringResources.bcffcerufo(12103)}");
                    return;
                }

                if (Log.IsDebugEnabled)
                    Log.Debug(
                        $"{StringResources.bcffcerufo(12073)}{this}{StringResources.bcffcerufo(8699)}");
                // Stopping the timer before emitting keeps it from firing again while subscribers
                // are still running.
                timer.Change(-1, -1);
            }

            long timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
                Log.Debug(
                    $"{StringResources.bcffcerufo(12073)}{this}{StringResources.bcffcerufo(8534)}");
            ISubject<long> subject = ticks;
            PeriodicTimerObservable owner = this;
            // The index is read and advanced before OnNext, so the first tick emits 0 and the next
            // emits 1.
            long num = tickIndex;
            owner.tickIndex = num + 1;
            subject.OnNext(num);
            if (Log.IsDebugEnabled)
                Log.Debug(
                    $"{StringResources.bcffcerufo(12073)}{this}{StringResources.bcffcerufo(8524)}");
            var span = Stopwatch.GetTimestamp() - timestamp;
            // Raw Stopwatch ticks are converted to seconds by dividing by Stopwatch.Frequency; for
            // example 3,000,000 ticks at 10,000,000 per second gives 0.3 s.
            elapsed = TimeSpan.FromSeconds(span / (float)Stopwatch.Frequency);
            lock (obj = gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug(
                            $"{StringResources.bcffcerufo(12073)}{this}{StringResources.bcffcerufo(6163)}");
                    return;
                }

                // Example: with a 1000 ms period and a 300 ms callback, compensation re-arms after
                // 700 ms; a 1500 ms callback is clamped to 0, so the next tick fires at once.
                TimeSpan nextDueTime = TimeSpan.FromMilliseconds(compensateForExecutionTime
                    ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds)
                    : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                    Log.Debug(
                        $"{StringResources.bcffcerufo(12073)}{this}{StringResources.bcffcerufo(6218)}{nextDueTime}");
                // A zero period leaves the timer one-shot again, so every tick is scheduled
                // explicitly here.
                timer.Change(nextDueTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
                Log.Warn($"{StringResources.bcffcerufo(12073)}{this}{StringResources.bcffcerufo(6585)}", ex);
            // If a subscriber throws during OnNext, the re-arm step is skipped, so the timer stays
            // stopped and the error ends the sequence.
            ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
                Log.Debug(
                    $"{StringResources.bcffcerufo(12073)}{this}{StringResources.bcffcerufo(6428)}{elapsed.TotalMilliseconds.ToString(StringResources.bcffcerufo(6436))}{StringResources.bcffcerufo(6441)}");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize on the gate serializes observer calls with the timer's stop, re-arm and
        // dispose steps.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
