/*
 * Turns a System.Threading.Timer into an IObservable<long> that emits a running tick count,
 * rearming the timer as a one-shot after each tick. Each tick stops the timer under syncRoot,
 * pushes the count to subscribers, measures how long they took, then schedules the next tick one
 * period later, or period minus that time when subtractTaskTimeOnPeriod is set. Disposing the
 * anchors disposes the timer and sets it to null under the same lock, and the tick checks for that
 * before and after firing so it ends quietly. An exception thrown during a tick is logged and sent
 * to subscribers as OnError.
 */
namespace TordaLor.Services;

using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using Logging;
using Scaffolding;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool subtractTaskTimeOnPeriod;

    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object syncRoot = new();
    private readonly Lazy<string> timerName;

    private long counter;

    private Timer timer;
    private readonly string name;

    public TimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool subtractTaskTimeOnPeriod)
    {
        // A null or empty name passes through unchanged, otherwise it gets a prefix; the full
        // label is built lazily, only when ToString first needs it.
        var description = string.IsNullOrEmpty(name) ? name : $"Description: {name}";
        timerName = new Lazy<string>(() => dueTime == TimeSpan.Zero
            ? $"[Tick ({description}) Period: {period.TotalMilliseconds:F0}ms]"
            : $"[Tick ({description}) DueTime: {dueTime.TotalMilliseconds:F0}ms, Period: {period.TotalMilliseconds:F0}ms]");
        this.name = name;
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"Creating schedule timer {this}");
        }

        this.period = period;
        this.subtractTaskTimeOnPeriod = subtractTaskTimeOnPeriod;
        // A period of -1 ms makes the timer fire once; the callback rearms it after each tick.
        timer = new(ExecuteOnThreadPool, null, dueTime, TimeSpan.FromMilliseconds(-1));
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Disposing timer {this}");
            }

            lock (syncRoot)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing timer {this}: {timer}");
                }

                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => name;

    private void ExecuteOnThreadPool(object state)
    {
        var sw = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Tick] { this }");
            }

            lock (syncRoot)
            {
                // Null means the anchors were disposed, so the tick ends without emitting.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Tick] {this}: Resulting in 'Empty scheduler timer tick' (must be disposed)");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Tick] {this}: Disabling timer...");
                }

                timer.Change(-1, -1);
            }

            var ts = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Tick] {this}: Firing...");
            }

            subject.OnNext(counter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Tick] {this}: Fired");
            }

            // Time spent in subscribers, computed as Stopwatch ticks divided by ticks per second.
            sw = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - ts) / Stopwatch.Frequency);
            lock (syncRoot)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[Tick] {this}: Timer was stopped while processing tick");
                    }

                    return;
                }

                // Example: with a period of 1000 ms, subscribers taking 300 ms leave 700 ms; if
                // they take 1500 ms, the delay clamps to 0 and the next tick fires at once.
                var actualPeriod = TimeSpan.FromMilliseconds(subtractTaskTimeOnPeriod ? Math.Max(0, period.TotalMilliseconds - sw.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[Tick] {this}: Enabling timer with new period: {actualPeriod}...");
                }

                // A zero period keeps the timer one-shot, so the next tick again disables and
                // rearms it.
                timer.Change(actualPeriod, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[Tick] {this}: Faulted", ex);
            }

            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[Tick] {this}: Completed in {sw.TotalMilliseconds:F1}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Subscribers are synchronized on the same syncRoot, so delivering OnNext and stopping or
        // rearming the timer never run at the same time.
        return subject.Synchronize(syncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(timerName.Value);
    }
}
