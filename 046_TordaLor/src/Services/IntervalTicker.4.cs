/*
 * Emits an increasing tick number to subscribers, spacing ticks with a one-shot timer that is
 * re-armed only after the subscribers have handled the previous tick, so callbacks never overlap.
 * The first tick fires after the initial offset, and later ones after the work time span, which
 * can be shortened by how long the tick's handling took. One lock guards the timer, disposal and
 * delivery to subscribers. Disposal nulls the timer so that a callback already in progress stops
 * instead of re-arming it.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class IntervalTicker : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(IntervalTicker).PrepareLogger();
    private readonly TimeSpan OffsetTimeSpan;
    private readonly bool OnlyDecreaseWorkTime;

    private readonly ISubject<long> TickSubject = new Subject<long>();
    private readonly object timerLockObject = new();
    private readonly Lazy<string> ToStringValue;

    private long tickNumber;

    private Timer timer;
    private readonly string _timerName;

    public IntervalTicker(string timerName, TimeSpan offsetTimeSpan, TimeSpan workTimeSpan, bool onlyDecreaseWorkTime)
    {
        _timerName = timerName;

        // This field holds the work time span, the gap between ticks; the offset argument is used
        // only for the first due time below.
        OffsetTimeSpan = workTimeSpan;
        OnlyDecreaseWorkTime = onlyDecreaseWorkTime;
        // A period of -1 makes the timer one-shot; TimerHandler re-arms it after each tick.
        timer = new Timer(TimerHandler, null, offsetTimeSpan, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(
            () =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"Disposing {this}");
                lock (timerLockObject)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Disposing timer of {this}: {timer}");
                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
        ToStringValue = new Lazy<string>(
            () =>
            {
                var nameStr = !string.IsNullOrEmpty(timerName) ? $"\"{timerName}" : timerName;
                return offsetTimeSpan == TimeSpan.Zero
                    ? $"{nameStr} with delay {workTimeSpan.TotalMilliseconds}ms"
                    : $"{nameStr} with offset {offsetTimeSpan.TotalMilliseconds}ms, delay {workTimeSpan.TotalMilliseconds}ms";
            });
        if (Log.IsDebugEnabled) Log.Debug($"Creating {this}");
    }


    public string TimerName => _timerName;

    private void TimerHandler(object state)
    {
        var workTimeStopwatch = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"Acquired job for {this}");
            lock (timerLockObject)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Timer has been disposed, skipping timer callback for {this}");
                    return;
                }

                if (Log.IsDebugEnabled) Log.Debug($"Obtained lock for {this}");
                // Stops the timer before subscribers run so that a slow tick cannot trigger
                // another callback.
                timer.Change(-1, -1);
            }

            var tickStopwatch = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"Executing action in {this}");
            // Numbering starts at 0, and subscribers run synchronously here, so the measured work
            // time includes their handling.
            TickSubject.OnNext(tickNumber++);
            if (Log.IsDebugEnabled) Log.Debug($"Finished to execute action in {this}");
            workTimeStopwatch = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - tickStopwatch) / (float)Stopwatch.Frequency);

            lock (timerLockObject)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"Timer has been disposed, skipping timer callback for {this}");
                    return;
                }

                // Example: with a 1000 ms work span and 300 ms of work, the next tick is due in
                // 700 ms; 1500 ms of work clamps to 0, so the next tick fires immediately.
                var realOffset = OnlyDecreaseWorkTime
                    ? TimeSpan.FromMilliseconds(Math.Max(0, OffsetTimeSpan.TotalMilliseconds - workTimeStopwatch.TotalMilliseconds))
                    : OffsetTimeSpan;
                if (Log.IsDebugEnabled) Log.Debug($"Next schedule in {this} will start in {realOffset}");
                timer.Change(realOffset, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"Unexpected error in timer {this}", ex);
            // An error terminates the subject, so subscribers receive no further ticks.
            TickSubject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"Work took {workTimeStopwatch.TotalMilliseconds} ms in {this}");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Delivery is serialized on the timer lock, so disposal waits for a notification in
        // progress to finish.
        return TickSubject.Synchronize(timerLockObject).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(ToStringValue.Value);
    }
}
