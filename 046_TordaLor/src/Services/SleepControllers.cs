/*
 * Holds a lazily created, process-wide SleepController with a replaceable ISleepProvider, and
 * TickObservable, which emits 0, 1, 2 and so on from a one-shot timer that re-arms itself after
 * each tick. Each callback pauses the timer under the gate lock, emits the counter, and then
 * schedules the next tick, which can be shortened by the emission time. Disposal through Anchors
 * clears the timer under the same lock, so a later callback returns without emitting. Subscribers
 * get values synchronized on that gate, so delivery, pausing, re-arming and disposal never run at
 * the same time.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();

    /// <summary>
    /// Lazy's default thread-safe mode means concurrent first reads of Instance still create a
    /// single controller.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new((() => new SleepController()));

    private ISleepProvider provider;

    private SleepController()
    {
        Provider = new CancellableSleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider
    {
        get => provider;
        private set => provider = value;
    }

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException("value");
        }

        // Logged before the swap, so the message shows both the old and the new provider.
        Log.Info($"Sleep controller provider changed from {Provider} to {newProvider}");
        Provider = newProvider;
    }
}

/// Generates consecutive numbers with given interval. Iteration is always done on a separate thread. 
/// Guaranteed that subsequent value always appears no sooner then (interval - workingIterationDuration). 
/// Expected time between .OnNext() calls is approximately interval with a deviation of up to the execution time of long running methods
internal sealed class TickObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool compensateDuration;
    private readonly ISubject<long> updates = new Subject<long>();
    private readonly object gate = new();
    private readonly Lazy<string> description;
    /// <summary>
    /// Only TimerBody changes this, while the timer is paused, so values come in order starting at
    /// 0.
    /// </summary>
    private long counter;
    private Timer timer;
    private readonly string _name;

    public TickObservable(string name, TimeSpan dueTime, TimeSpan period, bool compensateDuration)
    {
        _name = name;
        this.period = period;
        this.compensateDuration = compensateDuration;
        description = new Lazy<string>(() =>
        {
            var timerName = string.IsNullOrEmpty(name) ? name : "<anonymous>:" + name;
            // A zero dueTime leaves out the D: part; for example, a 500ms period prints "I:500ms"
            // after the name.
            return dueTime == TimeSpan.Zero
                ? $"{timerName}, I:{period.TotalMilliseconds:F0}ms"
                : $"{timerName}, D:{dueTime.TotalMilliseconds:F0}ms, I:{period.TotalMilliseconds:F0}ms";
        });
        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Creating new instance of WaitableTimer...");
        // An infinite period makes the timer fire once; TimerBody re-arms it by hand after each
        // emission.
        timer = new Timer(TimerBody, null, dueTime, TimeSpan.FromMilliseconds(-1));
        Anchors.Add(Disposable.Create(() =>
        {
            // Taking the gate waits for any synchronized delivery or re-arm in progress, and the
            // null timer tells later callbacks to stop.
            lock (gate)
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Dropping timer: {timer}");
                timer?.Dispose();
                timer = null;
            }
        }));

        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Instance of WaitableTimer created successfully");
    }

    public string TimerName => _name;

    private void TimerBody(object state)
    {
        var duration = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Invoked");
            lock (gate)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer was disposed");
                    return;
                }

                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Pausing timer");
                // Pausing before emitting keeps a slow subscriber from causing overlapping
                // callbacks.
                timer.Change(-1, -1);
            }

            var timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Emitting result");
            updates.OnNext(counter++);
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Result emitted");
            // Converts Stopwatch ticks to time; for example, 3,000,000 ticks at 10,000,000 per
            // second gives 0.3s, or 300ms.
            duration = TimeSpan.FromSeconds(1.0f * (Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);
            lock (gate)
            {
                // Checked again because disposal can happen while subscribers run.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer was disposed");
                    return;
                }

                // With compensation, a 1000ms period and a 300ms emission give a 700ms wait; a
                // 1500ms emission gives 0, so the next tick fires at once.
                var nextInterval = TimeSpan.FromMilliseconds(compensateDuration ? Math.Max(0, period.TotalMilliseconds - duration.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Resuming timer, next interval is: {nextInterval}");
                // A zero period keeps the timer one-shot, so each tick needs this explicit re-arm.
                timer.Change(nextInterval, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[{this}] Unhandled exception in timer body", ex);
            // An exception skips the re-arm, so the timer stays paused and the subject ends with
            // this error.
            updates.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Invocation done, took {duration.TotalMilliseconds:F0}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscription delivers under the gate lock, the same lock used for pausing,
        // re-arming and disposal.
        return updates.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder toString)
    {
        base.FormatToString(toString);
        // The description is built once, at the first ToString.
        toString.Append(description.Value);
    }

}
