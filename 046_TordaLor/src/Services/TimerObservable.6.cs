/*
 * Publishes an increasing counter, starting at zero, from a thread-pool timer that is armed as a
 * one-shot and re-armed after each tick, so ticks do not overlap. Each tick stops the timer under
 * the shared lock, pushes the counter to subscribers, then re-arms under the lock again.
 * Subscriber notifications are serialised on that same lock. Disposal through Anchors disposes and
 * nulls the timer handle, and ticks check for that null to stop. An exception during a tick is
 * logged and forwarded to subscribers as OnError.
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

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan period;

    /// <summary>
    /// When true, the next delay subtracts the time the subscribers took. With a 1000ms period and
    /// 300ms of handler time the next tick comes after 700ms, and with 1500ms it comes at once.
    /// When false, the gap between ticks is the handler time plus the full period.
    /// </summary>
    private readonly bool perpetualMode;

    private readonly ISubject<long> subject = new Subject<long>();

    private readonly object sync = new();
    private readonly Lazy<string> infoString;

    private long counter;

    private Timer? timerHandle;
    private readonly string timerName;

    public TimerObservable(string? timerName, TimeSpan dueTime, TimeSpan period, bool perpetualMode)
    {
        this.timerName = timerName;

        {
            var timerNameReport = string.IsNullOrEmpty(timerName) ? timerName : "#" + timerName;
            // The description is built on first use by ToString in log lines, and leaves out the
            // delay part when dueTime is zero.
            this.infoString = new Lazy<string>(() => dueTime == TimeSpan.Zero
                ? Invariant($"Timer{timerNameReport} P: {period.TotalMilliseconds:F0}ms")
                : Invariant($"Timer{timerNameReport} D: {dueTime.TotalMilliseconds:F0}ms P: {period.TotalMilliseconds:F0}ms"));
        }

        Log.Debug(() => Invariant($"Creating timer {this}"));

        this.period = period;

        this.perpetualMode = perpetualMode;

        // An infinite period means only dueTime fires here; every later tick comes from
        // ProcessTick re-arming the timer.
        timerHandle = new Timer(ProcessTick, null, dueTime, TimeSpan.FromMilliseconds(Timeout.Infinite));

        Disposable.Create(() =>
        {
            Log.Debug(() => Invariant($"Disposing timer {this}"));
            // Taking the lock keeps disposal from racing a tick that is stopping or re-arming the
            // same handle.
            lock (sync)
            {
                Log.Debug(() => Invariant($"Disposing timer {this}, {nameof(timerHandle)}: {timerHandle}"));
                timerHandle?.Dispose();
                timerHandle = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => timerName;

    private void ProcessTick(object? state)
    {
        var swTime = TimeSpan.Zero;
        try
        {
            Log.Debug(() => Invariant($"[{this}] Starting timer tick event processing"));

            lock (sync)
            {
                if (timerHandle == null)
                {
                    Log.Debug(() => Invariant($"[{this}] Timer has been disposed, aborting"));

                    return;
                }

                Log.Debug(() => Invariant($"[{this}] Timer is locked, disposing it's handler"));
                // The timer is stopped before subscribers run, so a slow handler cannot cause a
                // second callback to start.
                timerHandle.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var sw = Stopwatch.GetTimestamp();
            Log.Debug(() => Invariant($"[{this}] +next"));
            // The counter is not locked, which is sound only because ticks never run concurrently.
            subject.OnNext(counter++);
            Log.Debug(() => Invariant($"[{this}] Ticked"));
            swTime = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - sw) / (float)Stopwatch.Frequency);

            lock (sync)
            {
                // Checked again because the object may have been disposed while subscribers were
                // running.
                if (timerHandle == null)
                {
                    Log.Debug(() => Invariant($"[{this}] Timer has been disposed, aborting"));

                    return;
                }

                var dueTimeNext = TimeSpan.FromMilliseconds(perpetualMode
                    ? Math.Max(0, period.TotalMilliseconds - swTime.TotalMilliseconds)
                    : period.TotalMilliseconds);

                Log.Debug(() => Invariant($"[{this}] Restarting with {nameof(dueTimeNext)}: {dueTimeNext}"));

                // A zero period makes the callback fire once, which keeps the timer one-shot.
                timerHandle.Change(dueTimeNext, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            Log.Warn(() => Invariant($"[{this}] Timer tick unhandled exception"), ex);
            // OnError ends the subject, and because the re-arm was skipped the timer does not fire
            // again.
            subject.OnError(ex);
        }
        finally
        {
            Log.Debug(() => Invariant($"[{this}] Done timer tick event processing, {nameof(swTime)}: {swTime.TotalMilliseconds:F1}ms"));
        }
    }

    /// <summary>
    /// Synchronize uses the timer's own lock, so observer calls never interleave with stopping,
    /// re-arming or disposing the timer.
    /// </summary>
    public IDisposable Subscribe(IObserver<long> observer) => subject.Synchronize(sync).Subscribe(observer);

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(infoString.Value);
    }
}
