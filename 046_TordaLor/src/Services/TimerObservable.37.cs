/*
 * Pushes an increasing counter to subscribers from a timer that fires once and is then re-armed by
 * hand. Each tick suspends the timer under gate, dispatches the value, and then schedules the next
 * tick, so ticks never overlap and a slow subscriber delays later ticks. Idle mode subtracts the
 * dispatch time from the period. Disposal through Anchors nulls the timer under the same gate, and
 * HandleTimer checks for that null before and after dispatch. Subscribers are synchronized on that
 * gate as well.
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

/// <summary>
///    Provides means to get notifications from a timer with specified period
///
///    Timer works in "rate-limiting" mode - it provides same OnNext notifications as Observable.Timer but all consequent notifications are delayed if Timer's logic execution takes longer than allocated timeout
/// </summary>
internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private readonly TimeSpan timerPeriod;
    private readonly bool idleMode;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> displayName;
    /// <summary>
    /// Starts at zero and is incremented once per dispatch, so subscribers see 0, 1, 2 and so on.
    /// </summary>
    private long counter;
    /// <summary>
    /// Null means disposed, and HandleTimer treats it as a signal to stop without re-arming.
    /// </summary>
    private System.Threading.Timer? timer;
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly string timerName;

    public TimerObservable(
        string name,
        TimeSpan dueTime,
        TimeSpan period,
        bool idle)
    {
        timerName = name;
        displayName = new Lazy<string>(() =>
        {
            // A null or empty name is used as is, so the text gets no name segment.
            var namePart = string.IsNullOrEmpty(name) ? name : $", name: {name}";
            // For example, name "x" with a zero dueTime and a 1000 ms period gives ", name: x,
            // period: 1000ms". A 500 ms dueTime gives ", name: x, period: 500ms/1000ms".
            return dueTime == TimeSpan.Zero
                ? $"{namePart}, period: {period.TotalMilliseconds:F0}ms"
                : $"{namePart}, period: {dueTime.TotalMilliseconds:F0}ms/{period.TotalMilliseconds:F0}ms";
        });
        if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} create");
        timerPeriod = period;
        idleMode = idle;
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} disposing");
            lock (gate)
            {
                if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} disposing {timer}");
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
        // A period of -1 ms makes the timer fire once after dueTime, and HandleTimer re-arms it
        // itself.
        timer = new Timer(HandleTimer, null, dueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void HandleTimer(object? state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} executing");
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} was already disposed, finishing execution");
                    return;
                }

                if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} Switching to suspend mode");
                // Stops further callbacks while subscribers run, so slow handlers cannot stack up
                // ticks.
                timer.Change(-1,-1);
            }
            var start = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} dispatching next value");
            subject.OnNext(counter++);
            if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} dispatched next value");
            elapsed = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - start) / Stopwatch.Frequency);

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} was already disposed while executing queued work, cancelling delayed notifications'");
                    return;
                }
                // In idle mode with a 1000 ms period, a 300 ms dispatch waits 700 ms, and a 1500
                // ms dispatch waits 0 ms. Otherwise the full 1000 ms is waited after dispatch
                // ends.
                var nextCheck = TimeSpan.FromMilliseconds(idleMode ? Math.Max(0, timerPeriod.TotalMilliseconds - elapsed.TotalMilliseconds) : timerPeriod.TotalMilliseconds);
                if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} Switching back to normal execution mode, waiting for {nextCheck}");
                // A zero period again makes the timer fire only once, keeping the manual re-arm
                // cycle.
                timer.Change(nextCheck, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[TIMER] {this} execution error", ex);
            // When an exception is thrown after the timer was suspended, the sequence ends with
            // OnError and nothing re-arms the timer.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[TIMER] {this} execution finished, elapsed: {elapsed.TotalMilliseconds:F0}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronizing on gate serializes observer calls with the locked sections that suspend,
        // re-arm and dispose the timer.
        return subject
            .Synchronize(gate)
            .Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder sb)
    {
        base.FormatToString(sb);
        sb.Append(displayName.Value);
    }
}
