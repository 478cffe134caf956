/*
 * Publishes an Rx stream of cycle numbers, starting at 0, driven by a System.Threading.Timer that
 * fires once and is rearmed by its own callback after each tick. Each callback disarms the timer
 * under the gate lock, pushes the next index to subscribers synchronously, then rearms it for one
 * period, which can be shortened by the time subscribers took. Because rearming happens only after
 * OnNext returns, ticks never overlap. Disposal nulls the timer under the same lock, and the
 * callback checks for that before and after notifying.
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

internal sealed class IntervalTimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(IntervalTimerObservable).PrepareLogger();
    private readonly TimeSpan period;
    private readonly bool compensateForCallbackTime;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> displayName;
    /// <summary>
    /// Changed only inside the callback, which cannot run twice at once because the timer fires
    /// once per arming.
    /// </summary>
    private long cycleIndex;
    private Timer timer;
    private readonly string timerName;

    public IntervalTimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool compensateForCallbackTime)
    {
        displayName = new(() =>
        {
            var title = string.IsNullOrEmpty(name)
                ? name
                : "Timer: " + name;
            return dueTime == TimeSpan.Zero
                ? $"{title}, started: {period.TotalMilliseconds:F0}ms"
                : $"{title}, started: {dueTime.TotalMilliseconds:F0}ms/{period.TotalMilliseconds:F0}ms";
        });
        timerName = name;
        if (Log.IsDebugEnabled)
            Log.Debug($"[{this}] Creating timer...");
        this.period = period;
        this.compensateForCallbackTime = compensateForCallbackTime;
        Disposable.Create(() =>
                      {
                          if (Log.IsDebugEnabled)
                              Log.Debug($"[{this}] Disposing underlying timer: {timer}");
                          lock (gate)
                          {
                              timer?.Dispose();
                              timer = null;
                          }
                      }).AddTo(Anchors);
        // A period of -1 ms means no repeat: the first tick comes after dueTime, and the callback
        // schedules each later one.
        timer = new(HandleTimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void HandleTimerCallback(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"[{this}] Invoking callback...");
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug($"[{this}] Callback called: timer is already disposed");
                    return;
                }

                if (Log.IsDebugEnabled)
                    Log.Debug($"[{this}] Callback called: rescheduling timer");
                // Stops any pending firing while subscribers run.
                timer.Change(-1, -1);
            }

            var startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
                Log.Debug($"[{this}] Running callback...");
            subject.OnNext(cycleIndex++);
            if (Log.IsDebugEnabled)
                Log.Debug($"[{this}] Callback exiting...");
            elapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - startTimestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                        Log.Debug($"[{this}] Timer is already disposed");
                    return;
                }

                // With compensation, a 1000 ms period and a 300 ms callback give 700 ms, while a
                // 1500 ms callback clamps to 0 and fires at once.
                var nextDueTime = TimeSpan.FromMilliseconds(compensateForCallbackTime
                                                               ? Math.Max(0, period.TotalMilliseconds - elapsed.TotalMilliseconds)
                                                               : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                    Log.Debug($"[{this}] Restarting timer again in {nextDueTime}");
                // A zero period keeps the timer firing only once per rearm.
                timer.Change(nextDueTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
                Log.Warn($"[{this}] Error occurred in timer...", ex);
            // A throwing subscriber ends the stream with that error, and this path skips the
            // rearm, so ticks stop.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
                Log.Debug($"[{this}] Callback time: {elapsed.TotalMilliseconds:F0}ms");
        }
    }

    /// <summary>
    /// Observers are called under the gate lock, so their notifications are serialized with timer
    /// disposal and rescheduling.
    /// </summary>
    public IDisposable Subscribe(IObserver<long> observer) { return subject.Synchronize(gate).Subscribe(observer); }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(displayName.Value);
    }
}
