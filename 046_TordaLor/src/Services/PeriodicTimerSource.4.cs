/*
 * Publishes an increasing tick count to subscribers, using a one-shot timer that is re-armed only
 * after each tick's observers return, so ticks never overlap. The gate lock is shared by the tick
 * callback, the disposal action and every subscription. Disposal nulls the timer, and a tick in
 * flight then stops without re-arming. When compensation is on, the delay before the next tick is
 * shortened by the time the observers took.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class PeriodicTimerSource : DisposableReactiveObject, IObservable<long>
{
    private readonly TimeSpan period;

    private readonly bool compensateProcessingTime;

    private readonly ISubject<long> sink;

    private readonly object gate;

    private readonly Lazy<string> description;

    private long tickCount;

    /// <summary>
    /// Set to null by the disposal action; both lock sections in OnTimerTick test for null so a
    /// disposed source stops cleanly.
    /// </summary>
    private Timer timer;

    private readonly string timerName;

    private static readonly IFluentLog Log;

    public string TimerName => timerName;

    public PeriodicTimerSource(string name, TimeSpan dueTime, TimeSpan interval, bool compensateProcessingTime)
    {
        sink = new Subject<long>();
        gate = new object();
        timerName = name;
        // Built on first use, with a shorter form when dueTime is zero; an empty or null name gets
        // no prefix.
        description = new Lazy<string>(() =>
        {
            var formattedName = string.IsNullOrEmpty(name) ? name : StringDecryptor.GetTableString(27397) + name;
            if (dueTime == TimeSpan.Zero)
            {
                return $"{StringDecryptor.GetTableString(27624)}{formattedName}{StringDecryptor.GetTableString(27647)}{interval.TotalMilliseconds.ToString(StringDecryptor.GetTableString(27634))}{StringDecryptor.GetTableString(27637)}";
            }
            return $"{StringDecryptor.GetTableString(27624)}{formattedName}{StringDecryptor.GetTableString(27647)}{dueTime.TotalMilliseconds.ToString(StringDecryptor.GetTableString(27634))}{StringDecryptor.GetTableString(27628)}{interval.TotalMilliseconds.ToString(StringDecryptor.GetTableString(27634))}{StringDecryptor.GetTableString(27637)}";
        });
        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{StringDecryptor.GetTableString(27591)}{this}{StringDecryptor.GetTableString(27262)}");
        }
        period = interval;
        this.compensateProcessingTime = compensateProcessingTime;
        // A -1 ms period means no repeat, so this fires once after dueTime and OnTimerTick re-arms
        // it after each emission.
        timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1.0));
        // Registered in Anchors; taking the gate makes it wait for any tick or observer call
        // already holding the lock.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringDecryptor.GetTableString(27583)}{this}{StringDecryptor.GetTableString(27566)}");
            }
            object obj = gate;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringDecryptor.GetTableString(27583)}{this}{StringDecryptor.GetTableString(27531)}{timer}");
                }
                timer?.Dispose();
                timer = null;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
        }).AddTo(Anchors);
    }

    private void OnTimerTick(object? state)
    {
        TimeSpan elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringDecryptor.GetTableString(27313)}{this}{StringDecryptor.GetTableString(27291)}");
            }
            object obj = gate;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringDecryptor.GetTableString(27313)}{this}{StringDecryptor.GetTableString(26500)}");
                    }
                    return;
                }
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringDecryptor.GetTableString(27313)}{this}{StringDecryptor.GetTableString(26146)}");
                }
                // Pauses the timer while observers run so a slow observer cannot cause a second,
                // concurrent callback.
                timer.Change(-1, -1);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
            long timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringDecryptor.GetTableString(27313)}{this}{StringDecryptor.GetTableString(26341)}");
            }
            // Called outside this method's lock, but Subscribe's Synchronize(gate) takes the same
            // lock around each observer call. The first value is 0, and only one callback runs at
            // a time, so the counter needs no extra locking.
            sink.OnNext(tickCount++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringDecryptor.GetTableString(27313)}{this}{StringDecryptor.GetTableString(22900)}");
            }
            // Measures only the emission, which includes every observer's work, for use in the
            // compensation below.
            elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestamp) / (float)Stopwatch.Frequency);
            obj = gate;
            lockTaken = false;
            try
            {
                Monitor.Enter(obj, ref lockTaken);
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{StringDecryptor.GetTableString(27313)}{this}{StringDecryptor.GetTableString(22840)}");
                    }
                    return;
                }
                // With compensation, a 1000 ms period and 300 ms of observer work give 700 ms;
                // 1500 ms of work clamps to 0, so the next tick fires at once. Without it, the
                // full period is waited, and each tick drifts by the observer time.
                TimeSpan nextPeriod = TimeSpan.FromMilliseconds(compensateProcessingTime ? Math.Max(0.0, period.TotalMilliseconds - elapsed.TotalMilliseconds) : period.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{StringDecryptor.GetTableString(27313)}{this}{StringDecryptor.GetTableString(24118)}{nextPeriod}");
                }
                // A zero period makes this another one-shot arming.
                timer.Change(nextPeriod, TimeSpan.Zero);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(obj);
                }
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{StringDecryptor.GetTableString(27313)}{this}{StringDecryptor.GetTableString(24291)}", ex);
            }
            // When an observer throws, the timer has already been paused and is not re-armed, so
            // the error is the last notification.
            sink.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{StringDecryptor.GetTableString(27313)}{this}{StringDecryptor.GetTableString(21670)}{elapsed.TotalMilliseconds.ToString(StringDecryptor.GetTableString(21636))}{StringDecryptor.GetTableString(22398)}");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each subscription is serialised on the gate, so observer calls never run concurrently
        // with the lock sections that pause, re-arm or dispose the timer.
        return sink.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }

    static PeriodicTimerSource()
    {
        Log = TypeExtensions.PrepareLogger(typeof(PeriodicTimerSource));
    }
}
