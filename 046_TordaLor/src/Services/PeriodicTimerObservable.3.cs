/*
 * Publishes a tick counter, starting at zero, on a System.Threading.Timer callback: first after
 * dueTime, then roughly every period. The timer is run one-shot: each tick stops it, pushes the
 * count through the subject, measures how long subscribers took, and rearms it, optionally
 * shortening the wait by that time, so ticks do not overlap. The gate lock guards the timer field
 * and also serializes observer calls through Synchronize. The disposal action nulls the timer
 * under that lock, and the tick handler checks for this before and after publishing. An exception
 * in a tick is logged and sent to subscribers as OnError, and the timer is not rearmed.
 */
using System;
using System.Diagnostics;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class PeriodicTimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(PeriodicTimerObservable).PrepareLogger();

    private readonly TimeSpan period;

    /// <summary>
    /// When true, the time spent in OnNext is subtracted from the next wait.
    /// </summary>
    private readonly bool compensateForExecutionTime;

    private readonly ISubject<long> subject;

    /// <summary>
    /// Shared by the disposal action, the tick handler and every subscription's Synchronize, so
    /// none of them interleave with changes to the timer.
    /// </summary>
    private readonly object gate;

    /// <summary>
    /// Lazy so the resource strings are formatted only when ToString is first used.
    /// </summary>
    private readonly Lazy<string> description;

    /// <summary>
    /// Only the tick handler changes this, and that handler never runs twice at once because the
    /// timer is stopped while it works.
    /// </summary>
    private long tickCount;
    /// <summary>
    /// Null means disposed; the tick handler treats null as a signal to stop without rearming.
    /// </summary>
    private Timer timer;

    private readonly string timerName;

    public PeriodicTimerObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool compensateForExecutionTime)
    {
        subject = new Subject<long>();
        gate = new object();

        this.timerName = timerName;

        this.period = period;
        this.compensateForExecutionTime = compensateForExecutionTime;

        description = new Lazy<string>(
                                      () =>
                                      {
                                          // A null or empty name is used as the prefix unchanged,
                                          // so no name label appears.
                                          var prefix = string.IsNullOrEmpty(timerName)
                                              ? timerName
                                              : ResourceStrings.GetString(42000) + timerName;

                                          // With a zero dueTime, the due time is left out and only
                                          // the period is shown.
                                          return dueTime == TimeSpan.Zero
                                              ? $"{ResourceStrings.GetString(41912)}{prefix}{ResourceStrings.GetString(41916)}{period.TotalMilliseconds.ToString(ResourceStrings.GetString(42006))}{ResourceStrings.GetString(42089)}"
                                              : $"{ResourceStrings.GetString(41912)}{prefix}{ResourceStrings.GetString(41916)}{dueTime.TotalMilliseconds.ToString(ResourceStrings.GetString(42006))}{ResourceStrings.GetString(41907)}{period.TotalMilliseconds.ToString(ResourceStrings.GetString(42006))}{ResourceStrings.GetString(42089)}";
                                      });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{ResourceStrings.GetString(40550)}{this}{ResourceStrings.GetString(40574)}");
        }
        // This cleanup action is registered with Anchors. It takes the gate so it cannot null the
        // timer while a tick is checking or rearming it.
        Disposable.Create(
              () =>
              {
                  if (Log.IsDebugEnabled)
                  {
                      Log.Debug($"{ResourceStrings.GetString(41819)}{this}{ResourceStrings.GetString(41688)}");
                  }

                  lock (gate)
                  {
                      if (Log.IsDebugEnabled)
                      {
                          Log.Debug($"{ResourceStrings.GetString(41819)}{this}{ResourceStrings.GetString(41509)}{timer}");
                      }

                      timer?.Dispose();
                      timer = null;
                  }
              })
             .AddTo(Anchors);
        // Created last, after the cleanup is registered. The infinite period makes it fire once;
        // each later tick is scheduled explicitly by OnTimerTick.
        timer = new Timer(OnTimerTick, null, dueTime, System.Threading.Timeout.InfiniteTimeSpan);
    }

    public string TimerName => timerName;

    private void OnTimerTick(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(40256)}{this}{ResourceStrings.GetString(40273)}");
            }

            lock (gate)
            {
                // The object was disposed before this callback got the lock, so nothing is
                // published.
                if (timer is null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{ResourceStrings.GetString(40256)}{this}{ResourceStrings.GetString(40127)}");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{ResourceStrings.GetString(40256)}{this}{ResourceStrings.GetString(40175)}");
                }

                // Stops the timer so no second callback can start while subscribers are still
                // running.
                timer.Change(-1, -1);
            }

            var startTimestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(40256)}{this}{ResourceStrings.GetString(40141)}");
            }

            // Post-increment makes the first value 0, then 1, 2 and so on.
            subject.OnNext(tickCount++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(40256)}{this}{ResourceStrings.GetString(40144)}");
            }

            // Converts Stopwatch ticks to seconds. The float cast limits precision, which matters
            // little at millisecond scale.
            elapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - startTimestamp) / Stopwatch.Frequency);

            lock (gate)
            {
                // Disposal happened while subscribers ran, so the timer must not be rearmed on a
                // disposed instance.
                if (timer is null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{ResourceStrings.GetString(40256)}{this}{ResourceStrings.GetString(39819)}");
                    }

                    return;
                }

                // Example: with a period of 1000 ms and 300 ms spent in OnNext, compensation gives
                // 700 ms. If OnNext took 1500 ms, the result is clamped to 0 and the next tick
                // fires at once. Without compensation the wait is always 1000 ms.
                var nextDueTime = TimeSpan.FromMilliseconds(
                                                           compensateForExecutionTime
                                                               ? Math.Max(
                                                                          0,
                                                                          period.TotalMilliseconds - elapsed.TotalMilliseconds)
                                                               : period.TotalMilliseconds);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{ResourceStrings.GetString(40256)}{this}{ResourceStrings.GetString(39930)}{nextDueTime}");
                }

                // A zero period keeps the timer one-shot, so the next tick comes only from this
                // call.
                timer.Change(
                                  nextDueTime,
                                  TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{ResourceStrings.GetString(40256)}{this}{ResourceStrings.GetString(39903)}", ex);
            }

            // Per Rx subject semantics this ends the sequence for subscribers. The timer stays
            // stopped because the rearm step was skipped.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{ResourceStrings.GetString(40256)}{this}{ResourceStrings.GetString(39686)}{elapsed.TotalMilliseconds.ToString(ResourceStrings.GetString(39776))}{ResourceStrings.GetString(39805)}");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each observer is called under the same gate lock, so its callbacks are serialized with
        // disposal and rearming.
        return subject.Synchronize(gate)
           .Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(description.Value);
    }
}
