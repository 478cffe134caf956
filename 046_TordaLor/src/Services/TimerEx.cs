using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerEx : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerEx).PrepareLogger();

    private readonly TimeSpan period;
    private readonly bool normalizePeriod;
    private readonly ISubject<long> observableTick = new Subject<long>();
    private readonly object observableTickSyncRoot = new();
    private readonly Lazy<string> ToStringValue;
    private long counter;
    private Timer timer;

    private readonly string timerName;

    public TimerEx(string name, TimeSpan dueTime, TimeSpan period, bool normalizePeriod)
    {
        timerName = name;
        this.period = period;
        this.normalizePeriod = normalizePeriod;
        Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing");
                lock (observableTickSyncRoot)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer {timer}");
                    if (timer != null)
                    {
                        timer.Dispose();
                        timer = null;
                    }
                }
            })
            .AddTo(Anchors);
        ToStringValue = new Lazy<string>(() =>
        {
            var specifics = $"{(!string.IsNullOrEmpty(name) ? name : "{noname:" + period.TotalMilliseconds + "ms}")}";
            if (dueTime != TimeSpan.Zero)
            {
                return $"Timer({dueTime.TotalMilliseconds}ms, skip: {period.TotalMilliseconds}ms: {specifics})";
            }

            return $"Timer({period.TotalMilliseconds}ms: {specifics})";
        });
        if (Log.IsDebugEnabled) Log.Debug($"[{this}] created");
        timer = new Timer(Handler, null, dueTime, TimeSpan.FromMilliseconds(-1));
    }

    public string TimerName => timerName;

    private void Handler(object state)
    {
        var stopwatch = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Handling started");
            lock (observableTickSyncRoot)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Handling canceled - timer disposed");
                    return;
                }

                if (Log.IsDebugEnabled) Log.Debug($"[{this}] muting timer until processing is complete");
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            var startDate = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Ticking [{counter}]");
            observableTick.OnNext(counter++);
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Tick complete");
            stopwatch = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startDate) / Stopwatch.Frequency);

            lock (observableTickSyncRoot)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Handling canceled - timer disposed");
                    return;
                }

                var delay =
                    TimeSpan.FromMilliseconds(normalizePeriod
                        ? Math.Max(0, period.TotalMilliseconds - stopwatch.TotalMilliseconds)
                        : period.TotalMilliseconds);
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] enabling timer after {delay}");
                timer.Change(delay, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[{this}] Unexpected exception occurred", e);
            observableTick.OnError(e);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Handling complete in {stopwatch.TotalMilliseconds:F0}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return observableTick.Synchronize(observableTickSyncRoot).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder description)
    {
        base.FormatToString(description);
        description.Append(ToStringValue.Value);
    }
}
