/*
 * Emits a counter 0, 1, 2, ... from a System.Threading.Timer that fires once and is re-armed by
 * each tick, so ticks never overlap. The constructor arms the first firing and registers disposal
 * of the timer under the gate lock. Each tick stops the timer, pushes the next value and, unless
 * disposal nulled the timer meanwhile, schedules the next firing.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Microsoft.Extensions.Logging;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TickSource : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickSource).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool compensateExecutionTime;

    private readonly ISubject<long> ticks = new Subject<long>();

    private readonly object gate = new();
    private readonly Lazy<string> description;
    private long tickCount;

    private Timer timer;
    private readonly string timerName;

    public TickSource(string name, TimeSpan initialDelay, TimeSpan interval, bool triggerNextCycleOnCompletion)
    {
        timerName = name;
        // Built lazily, only when first requested; a null or empty name is used as is. Name
        // "poll", interval 500ms and no delay give "<Timer: poll: 500ms>", and a 100ms delay gives
        // "<Timer: poll: 100ms, 500ms>".
        description = new Lazy<string>(
            () =>
            {
                var userFriendlyName = string.IsNullOrEmpty(name) ? name : $"Timer: {name}";
                return initialDelay == TimeSpan.Zero
                    ? $"<{userFriendlyName}: {interval.TotalMilliseconds}ms>"
                    : $"<{userFriendlyName}: {initialDelay.TotalMilliseconds}ms, {interval.TotalMilliseconds}ms>";
            });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{this} - creating timer");
        }

        period = interval;
        compensateExecutionTime = triggerNextCycleOnCompletion;
        // A period of -1ms disables periodic firing, so the timer fires once after initialDelay
        // and the handler arms each later firing.
        timer = new Timer(HandleTimerTick, null, initialDelay, TimeSpan.FromMilliseconds(-1));
        // Holding gate keeps disposal from interleaving with the handler's null check and Change;
        // the nulled field tells a late callback to stop.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - disposing timer");
            }

            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - disposing {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void HandleTimerTick(object state)
    {
        var executionTime = TimeSpan.Zero;
        long executionTimestamp;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - triggered");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} - timer is disposed, skipping");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - stopping the timer");
                }

                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            executionTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - pushing next value");
            }

            // Only this handler touches tickCount, and ticks never overlap, so values start at 0
            // and rise by one.
            ticks.OnNext(tickCount++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} - next value has been pushed");
            }

            // Stopwatch ticks divided by Frequency give seconds, e.g. 2,500,000 ticks at
            // 10,000,000 per second is 0.25s.
            executionTime = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - executionTimestamp) /
                                                 Stopwatch.Frequency);
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(
                            $"{this} - timer is disposed, skipping scheduling");
                    }

                    return;
                }

                // With compensation the period counts from the tick's start: period 1000ms and
                // execution 300ms give 700ms, and execution 1500ms clamps to 0. Without it, the
                // full period follows completion.
                var timeUntilNextExecution = TimeSpan.FromMilliseconds(compensateExecutionTime
                    ? Math.Max(0, period.TotalMilliseconds - executionTime.TotalMilliseconds)
                    : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} - scheduling next execution in {timeUntilNextExecution}");
                }

                // A zero period keeps the timer one-shot until the next tick re-arms it.
                timer.Change(timeUntilNextExecution, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{this} - exception in timer",
                    ex);
            }

            // An exception skips the re-arming, so ticking stops, and OnError ends the sequence
            // for subscribers.
            ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug(
                    $"{this} - triggered, execution time: {executionTime.TotalMilliseconds:F3}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Observer calls take the same gate as disposal and re-scheduling, so observers never run
        // concurrently and disposal waits for a delivery in progress.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);

        builder.Append(description.Value);
    }
}
