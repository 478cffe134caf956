/*
 * A self-rescheduling timer exposed as an observable stream of tick numbers that start at 0. Each
 * tick pauses the underlying one-shot timer, publishes the counter, then re-arms the timer. The
 * delay is either the full interval or, when skipIfSlow is set, the interval minus the time spent
 * publishing. Disposal and every tick share the timerSync lock, and a null timer marks the object
 * as disposed. Subscribers receive values through the same lock.
 */
using System;
using System.Reactive.Disposables;
using System.Diagnostics;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TickTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickTimer).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool skipIfSlow;
    /// <summary>
    /// Ticks and any handler exception are pushed here, and Subscribe exposes it to observers.
    /// </summary>
    private readonly ISubject<long> subject = new Subject<long>();
    /// <summary>
    /// Guards the timer field against concurrent tick handling and disposal, and serialises
    /// observer delivery in Subscribe.
    /// </summary>
    private readonly object timerSync = new();
    private readonly Lazy<string> stringRepresentation;
    private long totalCounter;
    private Timer timer;
    private readonly string timerName;

    public TickTimer(string name, TimeSpan initialDelay, TimeSpan interval, bool skipIfSlow)
    {
        timerName = name;
        stringRepresentation = new Lazy<string>(() =>
        {
            var namePart = (string.IsNullOrEmpty(name) ? name : $"[N/A][{name}]");
            var initialDelayPart = initialDelay != TimeSpan.Zero ? $"#{initialDelay.TotalMilliseconds}#" : "";
            return $"{namePart}{initialDelayPart}[every {interval.TotalMilliseconds}ms]";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[TMR] Creating {this}");
        }
        this.interval = interval;
        this.skipIfSlow = skipIfSlow;
        // Nulling the timer inside the lock is what makes the handler's null checks skip or stop
        // any tick that races with disposal.
        Disposable.Create(delegate
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TMR] Disposing {this}");
            }
            lock (timerSync)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TMR] Disposing timer in {this}, timer: {timer}");
                }
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);

        // A period of -1 ms disables periodic firing, so the timer fires once after initialDelay
        // and TimerHandler re-arms it each time.
        timer = new Timer(TimerHandler, null, initialDelay, TimeSpan.FromMilliseconds(-1.0));
    }

    public string TimerName => timerName;

    private void TimerHandler(object state)
    {
        var begin = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TMR] Performing tick {this}");
            }
            lock (timerSync)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TMR] Skipping tick {this} - object is disposed");
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TMR] Source tick {this}, pausing timer");
                }
                // Stops further firing while subscribers run, so ticks never overlap.
                timer.Change(-1, -1);
            }
            var startTick = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TMR] Publishing new tick {this}");
            }
            subject.OnNext(totalCounter++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TMR] New tick successfully published {this}");
            }
            // Measures only the time spent publishing, converting Stopwatch ticks to seconds.
            begin = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startTick) / (float)Stopwatch.Frequency);
            lock (timerSync)
            {
                // Disposal may have happened while subscribers were running, so the timer is
                // checked again before it is re-armed.
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[TMR] Skipping tick {this} - object is disposed");
                    }
                    return;
                }
                // With skipIfSlow and a 1000 ms interval, a 300 ms publish gives a 700 ms delay,
                // and a 1200 ms publish clamps to 0 so the next tick fires at once. Without
                // skipIfSlow the delay is always the full 1000 ms after publishing ends.
                var nextInterval = TimeSpan.FromMilliseconds(skipIfSlow ? Math.Max(0.0, interval.TotalMilliseconds - begin.TotalMilliseconds) : interval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[TMR] Finished tick {this}, resuming with interval {nextInterval}");
                }
                // A zero period again makes this a single firing.
                timer.Change(nextInterval, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[TMR] Exception in handling stream {this}", ex);
            }
            // After OnError the subject stops delivering, so subscribers see no further ticks.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[TMR] Finished tick {this}, timer was active: {begin.TotalMilliseconds}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize on timerSync makes each delivery hold the same lock that disposal and
        // rescheduling use.
        return subject.Synchronize(timerSync).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(stringRepresentation.Value );
    }
}
