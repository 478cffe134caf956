/*
 * Exposes a timer as an observable that emits 0, 1, 2 and so on. The System.Threading.Timer is
 * always armed for a single shot and is re-armed after each tick's observers return, so ticks
 * never overlap. With compensation on, the handler's run time is subtracted from the next delay.
 * Disposing the object stops the timer under the same gate that serializes observer calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Observable = System.Reactive.Linq.Observable;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
  private static readonly IFluentLog Log = typeof (TimerObservable).PrepareLogger();

  private readonly TimeSpan period;
  private readonly bool compensateForExecutionTime;
  private readonly ISubject<long> subject = new Subject<long>();
  /// <summary>
  /// Guards the timer field and, through Synchronize in Subscribe, every observer notification.
  /// </summary>
  private readonly object gate = new ();
  private readonly Lazy<string> displayName;
  /// <summary>
  /// Only the tick handler changes this, and ticks never overlap, so it needs no lock.
  /// </summary>
  private long tickCount;
  private Timer timer;
  private readonly string timerName;

  public TimerObservable(string timerName, TimeSpan dueTime, TimeSpan period, bool compensateForExecutionTime)
  {
    this.timerName = timerName;
    // The lambda captures the constructor parameters rather than fields, so the debug log below
    // can call ToString before period is assigned.
    this.displayName = new Lazy<string>(() =>
    {
      // A null or empty name is kept as it is; any other name gets a prefix.
      var name = string.IsNullOrEmpty(timerName) ? timerName : ResourceStrings.GetString(15398) + timerName;
      if (dueTime == TimeSpan.Zero)
      {
        return $"{ResourceStrings.GetString(16182)}{name}{ResourceStrings.GetString(16196)}{period.TotalMilliseconds.ToString(ResourceStrings.GetString(15393))}{ResourceStrings.GetString(15528)}";
      }
      return $"{ResourceStrings.GetString(16182)}{name}{ResourceStrings.GetString(16196)}{dueTime.TotalMilliseconds.ToString(ResourceStrings.GetString(15393))}{ResourceStrings.GetString(16134)}{period.TotalMilliseconds.ToString(ResourceStrings.GetString(15393))}{ResourceStrings.GetString(15528)}";
    });
    if (Log.IsDebugEnabled)
    {
      Log.Debug($"{ResourceStrings.GetString(3195)}{this}{ResourceStrings.GetString(131)}");
    }
    this.period = period;
    this.compensateForExecutionTime = compensateForExecutionTime;
    // The timer is created disarmed, so this.timer is assigned before any callback can run. A
    // callback that found it null would return without re-arming.
    this.timer = new Timer(new TimerCallback(this.HandleTimerTick), (object) null, Timeout.InfiniteTimeSpan, TimeSpan.FromMilliseconds(-1.0));
    // An infinite period makes this a one-shot; each tick re-arms it.
    this.timer.Change(dueTime, TimeSpan.FromMilliseconds(-1.0));
    ObjectExtensions.AddTo<IDisposable, IDisposable>(Disposable.Create(() =>
    {
      if (Log.IsDebugEnabled)
      {
        Log.Debug($"{ResourceStrings.GetString(15911)}{this}{ResourceStrings.GetString(10608)}");
      }
      // Clearing the field under the gate makes any in-flight tick return at its next null check
      // instead of re-arming a disposed timer.
      lock (this.gate)
      {
        if (Log.IsDebugEnabled)
        {
          Log.Debug($"{ResourceStrings.GetString(15911)}{this}{ResourceStrings.GetString(10581)}{this.timer}");
        }
        this.timer?.Dispose();
        this.timer = null;
      }
    }), (ICollection<IDisposable>) this.Anchors);
  }

  public string TimerName => this.timerName;

  private void HandleTimerTick(object state)
  {
    // Stays zero if the tick exits early, so the finally log then reports 0.
    TimeSpan elapsed = TimeSpan.Zero;
    try
    {
      if (Log.IsDebugEnabled)
      {
        Log.Debug($"{ResourceStrings.GetString(1018)}{this}{ResourceStrings.GetString(636)}");
      }
      lock (this.gate)
      {
        if (this.timer == null)
        {
          if (Log.IsDebugEnabled)
          {
            Log.Debug($"{ResourceStrings.GetString(1018)}{this}{ResourceStrings.GetString(594)}");
          }
          return;
        }
        if (Log.IsDebugEnabled)
        {
          Log.Debug($"{ResourceStrings.GetString(1018)}{this}{ResourceStrings.GetString(546)}");
        }
        // Stops the timer while observers run, so a slow observer cannot cause a second,
        // overlapping tick.
        this.timer.Change(-1, -1);
      }
      long timestamp = Stopwatch.GetTimestamp();
      if (Log.IsDebugEnabled)
      {
        Log.Debug($"{ResourceStrings.GetString(1018)}{this}{ResourceStrings.GetString(719)}");
      }
      // Emits the current count and then increments it. Observers run on the timer thread inside
      // the gate lock taken by Synchronize.
      this.subject.OnNext(this.tickCount++);
      if (Log.IsDebugEnabled)
      {
        Log.Debug($"{ResourceStrings.GetString(1018)}{this}{ResourceStrings.GetString(684)}");
      }
      // Converts the Stopwatch tick difference to seconds by dividing it by Stopwatch.Frequency.
      elapsed = TimeSpan.FromSeconds((double) ((float) (Stopwatch.GetTimestamp() - timestamp) / (float) Stopwatch.Frequency));
      lock (this.gate)
      {
        // Disposal happened while observers ran, so no re-arm.
        if (this.timer == null)
        {
          if (Log.IsDebugEnabled)
          {
            Log.Debug($"{ResourceStrings.GetString(1018)}{this}{ResourceStrings.GetString(667)}");
          }
          return;
        }
        // Example with a 1000 ms period: a handler taking 300 ms gives 700 ms with compensation,
        // or 1000 ms without. A handler taking 1500 ms gives 0, so the next tick fires at once.
        TimeSpan nextDueTime = TimeSpan.FromMilliseconds(this.compensateForExecutionTime
          ? Math.Max(0.0, this.period.TotalMilliseconds - elapsed.TotalMilliseconds)
          : this.period.TotalMilliseconds);
        if (Log.IsDebugEnabled)
        {
          Log.Debug($"{ResourceStrings.GetString(1018)}{this}{ResourceStrings.GetString(1311)}{nextDueTime}");
        }
        // A zero period disables periodic signaling, so this is again a single shot.
        this.timer.Change(nextDueTime, TimeSpan.Zero);
      }
    }
    catch (Exception ex)
    {
      if (Log.IsWarnEnabled)
      {
        Log.Warn($"{ResourceStrings.GetString(1018)}{this}{ResourceStrings.GetString(1509)}", ex);
      }
      // The exception skips the re-arm step, so no further ticks follow the OnError.
      this.subject.OnError(ex);
    }
    finally
    {
      if (Log.IsDebugEnabled)
      {
        Log.Debug($"{ResourceStrings.GetString(1018)}{this}{ResourceStrings.GetString(14862)}{elapsed.TotalMilliseconds.ToString(ResourceStrings.GetString(15067))}{ResourceStrings.GetString(15028)}");
      }
    }
  }

  public IDisposable Subscribe(IObserver<long> observer)
  {
    // Each subscription is wrapped to lock on the gate around every notification.
    return Observable.Synchronize<long>((IObservable<long>) this.subject, this.gate).Subscribe(observer);
  }

  protected override void FormatToString(ToStringBuilder builder)
  {
    base.FormatToString(builder);
    builder.Append(this.displayName.Value);
  }
}
