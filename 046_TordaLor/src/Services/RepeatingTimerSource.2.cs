/*
 * Sends subscribers a rising tick counter from a System.Threading.Timer that fires once per
 * arming. Each callback pauses the timer, publishes the next index and then re-arms it, so
 * callbacks do not overlap. The gate lock guards the timer handle against disposal and also
 * serialises notifications through Synchronize. Disposing the anchors disposes the timer and sets
 * it to null, and the callback checks for that both before and after it publishes.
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

internal sealed class RepeatingTimerSource : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(RepeatingTimerSource).PrepareLogger();

    private readonly TimeSpan period;

    private readonly bool subtractExecutionTime;

    private readonly ISubject<long> ticks = new Subject<long>();

    private readonly object gate = new();

    private readonly Lazy<string> description;

    private long tickIndex;

    private Timer timer;

    private readonly string name;
    
    public RepeatingTimerSource(string name, TimeSpan dueTime, TimeSpan period, bool subtractExecutionTime)
    {
        this.name = name;
        // The text is built lazily, so it is computed once, on the first ToString.
        description = new Lazy<string>(() =>
        {
            var displayName = string.IsNullOrEmpty(name) ? name : "unnamed#" + name;
            return dueTime == TimeSpan.Zero
                ? $"{displayName} (period: {period.TotalMilliseconds:F0} ms)"
                : $"{displayName} (due: {dueTime.TotalMilliseconds:F0} ms, period: {period.TotalMilliseconds:F0} ms)";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Constructing {this}");
        }

        this.period = period;
        this.subtractExecutionTime = subtractExecutionTime;
        // A period of -1 ms means no repeat, so the timer fires once after dueTime and OnTimerTick
        // re-arms it.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        Disposable.Create(delegate
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Disposing {this}");
            }

            lock (gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing {this}, handle: {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => name;

    private void OnTimerTick(object state)
    {
        TimeSpan timeSpan = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Scheduler job started: (execution paused for now)");
            }

            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Scheduler job started: disposed, stopping");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Scheduler job started: pausing");
                }

                // Pauses the timer while subscribers run, so a slow handler cannot cause a second,
                // concurrent callback.
                timer.Change(-1, -1);
            }

            long timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Scheduler job execution started");
            }

            // Only this line changes tickIndex, and it runs while the timer is paused, so the
            // first tick publishes 0 and each later tick adds one.
            ticks.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Scheduler job execution finished");
            }

            timeSpan = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency);
            lock (gate)
            {
                // Disposal may have run while subscribers were handling the tick; the handle is
                // then null, so this stops without re-arming.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Scheduler job finished: disposed, stopping");
                    }

                    return;
                }

                // With a 1000 ms period and a run that took 300 ms, subtracting gives a 700 ms
                // delay. A run longer than the period is clamped to 0, so the next tick fires at
                // once.
                TimeSpan timeSpan2 = TimeSpan.FromMilliseconds(subtractExecutionTime ? Math.Max(0.0, period.TotalMilliseconds - timeSpan.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Scheduler job execution finished, setting timer to next execution, dueTime: {timeSpan2}");
                }

                // A zero period keeps the timer one-shot again, ready for the next
                // pause-and-re-arm cycle.
                timer.Change(timeSpan2, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Scheduler job error", ex);
            }

            // The error goes to subscribers, and the timer stays paused because the re-arm step
            // was skipped, so no further ticks follow.
            ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Scheduler job finished: (took: {timeSpan.TotalMilliseconds:F} ms, execution resumed)");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Sharing gate with the timer code means a notification never runs at the same time as
        // disposal or re-arming.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
