/*
 * Turns a one-shot System.Threading.Timer into an observable of tick indexes starting at 0. Each
 * callback disarms the timer under the lock, pushes the next index, then re-arms a single shot, so
 * a new tick only starts after subscribers return. The disposal hook nulls the timer under the
 * same lock, and the callback checks for that before and after notifying.
 */
using System.Diagnostics;
using Microsoft.Extensions.Primitives;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool immediateInvoke;
    private readonly ISubject<long> subject;
    private readonly object sync = new();
    /// <summary>
    /// Built on first formatting. For example, identifier "poll", zero initial sleep and a 500 ms
    /// period give TIMER-poll-[500].
    /// </summary>
    private readonly Lazy<string> formattedName;

    private long tickIndex;
    private Timer? timer;
    private readonly string identifier;

    public TimerObservable(string identifier, TimeSpan initialSleep, TimeSpan period, bool immediateInvoke)
    {
        subject = new Subject<long>();

        formattedName = new Lazy<string>(() =>
        {
            var effectiveIdentifier = string.IsNullOrEmpty(identifier) ? "" : $"-{identifier}";
            
            if (initialSleep == TimeSpan.Zero)
            {
                return $"TIMER{effectiveIdentifier}-[{period.TotalMilliseconds}]";
            }
            
            return $"TIMER{effectiveIdentifier}-[{initialSleep.TotalMilliseconds}|{period.TotalMilliseconds}]";
        });
            
        this.identifier = identifier;

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Creating new default timer");
        }
            
        this.period = period;
        this.immediateInvoke = immediateInvoke;
        // Tied to Anchors. When run, it nulls the timer under the lock, which is what the
        // callback's null checks detect.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Disposing default timer");
            }

            lock (sync)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer {timer}");
                }

                if (timer != null)
                {
                    timer.Dispose();
                }
                timer = null;
            }
        }).AddTo(Anchors);

        // The -1 ms period makes the first fire a single shot after initialSleep.
        timer = new Timer(OnTimerTick, null, initialSleep, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => identifier;

    private void OnTimerTick(object? state)
    {
        var sw = TimeSpan.Zero;
        var ticks = Stopwatch.GetTimestamp();

        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Ticking timer");
            }
            lock (sync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is not initialized, ignoring tick for now");
                    }

                    return;
                }
            
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disabling timer before notifying subject");
                }
                // Disarming before OnNext keeps another callback from starting while subscribers
                // still run.
                timer.Change(-1, -1);
            }

            ticks = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Notifying subject...");
            }
            // Indexes go 0, 1, 2 and so on, one per tick.
            subject.OnNext(tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Subject notified...");
            }
            // Measures only the time spent in subscribers, because ticks was reset just before
            // OnNext.
            sw = TimeSpan.FromSeconds(((float)(Stopwatch.GetTimestamp() - ticks))/Stopwatch.Frequency);
                
            lock (sync)
            {
                // Disposal may have happened while subscribers ran, and returning leaves the timer
                // disarmed.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Timer is not initialized, ignoring it after notifying subscribers");
                    }

                    return;
                }

                // With immediateInvoke, subscriber time is subtracted from the period, floored at
                // 0. A 1000 ms period with 300 ms of handling sleeps 700 ms, and 1200 ms of
                // handling fires again at once. Otherwise the full period is waited after
                // handling.
                var sleepTime = TimeSpan.FromMilliseconds(immediateInvoke ? Math.Max(0, period.TotalMilliseconds - sw.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Enabling timer after notifying subscribers, sleep: {sleepTime}");
                }

                timer.Change(sleepTime, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Unexpected exception in timer", ex);
            }

            // If a subscriber throws, the re-arm step was skipped, so the timer stays disarmed
            // after the error is forwarded.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Exiting timer callback - {sw.TotalMilliseconds:F2}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronizing on the same sync object serialises observer calls with the callback's
        // locked sections.
        return subject.Synchronize(sync).Subscribe(observer);
    }        
        
    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(formattedName.Value);
    }
}
