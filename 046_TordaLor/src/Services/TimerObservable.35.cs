/*
 * Drives a one-shot System.Threading.Timer that HandleTick re-arms only after every observer has
 * handled the current tick, and publishes increasing tick indexes through a Subject. The gate lock
 * guards the timer field and also serialises observer calls made through Subscribe. Disposal,
 * registered in Anchors, sets the timer to null under that lock. HandleTick checks for null both
 * before and after notifying, and stops at either point. An exception during a tick goes to
 * subscribers as OnError, and the timer is not re-armed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;


#nullable disable
namespace TordaLor.Services;

/// <summary>
/// Timer which never starts another execution until the previous one has finished,
/// as opposed to System.Timers.Timer/System.Threading.Timer.
/// </summary>
internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
  private static readonly IFluentLog Log = typeof (TimerObservable).PrepareLogger();
  private readonly TimeSpan period;
  private readonly bool compensateForExecutionTime;
  private readonly ISubject<long> ticks = new Subject<long>();
  /// <summary>
  /// Because Subscribe synchronises on this same lock, DisposeTimer waits until any observer
  /// callback that is running has finished.
  /// </summary>
  private readonly object gate = new object();
  private readonly Lazy<string> description;
  /// <summary>
  /// Only HandleTick advances it. Callbacks never overlap, because the timer is re-armed only at
  /// the end of each tick.
  /// </summary>
  private long tickIndex;
  private Timer timer;
  private readonly string timerName;

  public TimerObservable(
    string timerName,
    TimeSpan dueTime,
    TimeSpan period,
    bool compensateForExecutionTime)
  {
    this.timerName = timerName;
    // The description is built only when ToString needs it.
    this.description = new Lazy<string>(() => BuildTimerName(timerName, dueTime, period));
    if (Log.IsDebugEnabled)
      Log.Debug($"{StringLookup.GetString(34946)}{this}{StringLookup.GetString(34938)}");
    this.period = period;
    this.compensateForExecutionTime = compensateForExecutionTime;
    // An infinite period makes the timer fire once; HandleTick schedules each following tick
    // itself.
    this.timer = new Timer(this.HandleTick, null, dueTime, Timeout.InfiniteTimeSpan);
    Disposable.Create(this.DisposeTimer).AddTo((ICollection<IDisposable>) this.Anchors);
  }

  public string TimerName => this.timerName;

  private static string BuildTimerName(string timerName, TimeSpan dueTime, TimeSpan period)
  {
    // A null or empty name is kept as it is; otherwise a prefix is added in front of it.
    string name = string.IsNullOrEmpty(timerName) ? timerName : StringLookup.GetString(42795) + timerName;
    // When dueTime is zero it is left out, and only the period appears in the description.
    return dueTime == TimeSpan.Zero
      ? $"{StringLookup.GetString(42811)}{name}{StringLookup.GetString(42620)}{period.TotalMilliseconds.ToString(StringLookup.GetString(42807))}{StringLookup.GetString(42804)}"
      : $"{StringLookup.GetString(42811)}{name}{StringLookup.GetString(42620)}{dueTime.TotalMilliseconds.ToString(StringLookup.GetString(42807))}{StringLookup.GetString(42609)}{period.TotalMilliseconds.ToString(StringLookup.GetString(42807))}{StringLookup.GetString(42804)}";
  }

  private void DisposeTimer()
  {
    if (Log.IsDebugEnabled)
      Log.Debug($"{StringLookup.GetString(41661)}{this}{StringLookup.GetString(41613)}");
    lock (this.gate)
    {
      if (Log.IsDebugEnabled)
        Log.Debug($"{StringLookup.GetString(41661)}{this}{StringLookup.GetString(41597)}{this.timer}");
      this.timer?.Dispose();
      this.timer = null;
    }
  }

  private void HandleTick(object state)
  {
    TimeSpan elapsed = TimeSpan.Zero;
    try
    {
      if (Log.IsDebugEnabled)
        Log.Debug($"{StringLookup.GetString(46855)}{this}{StringLookup.GetString(46832)}");
      lock (this.gate)
      {
        // A null timer means disposal won the lock before this callback, so no tick is published.
        if (this.timer == null)
        {
          if (Log.IsDebugEnabled)
            Log.Debug($"{StringLookup.GetString(46855)}{this}{StringLookup.GetString(46777)}");
          return;
        }
        if (Log.IsDebugEnabled)
          Log.Debug($"{StringLookup.GetString(46855)}{this}{StringLookup.GetString(46697)}");
        // Stops any pending callback, so a second tick cannot start while observers run.
        this.timer.Change(Timeout.Infinite, Timeout.Infinite);
      }
      long startTimestamp = Stopwatch.GetTimestamp();
      if (Log.IsDebugEnabled)
        Log.Debug($"{StringLookup.GetString(46855)}{this}{StringLookup.GetString(46650)}");
      this.ticks.OnNext(this.tickIndex++);
      if (Log.IsDebugEnabled)
        Log.Debug($"{StringLookup.GetString(46855)}{this}{StringLookup.GetString(46614)}");
      // Stopwatch ticks are divided by Frequency to get seconds; for example, 5000 ticks at
      // 10,000,000 per second give 0.5 ms.
      elapsed = TimeSpan.FromSeconds((double) ((float) (Stopwatch.GetTimestamp() - startTimestamp) / (float) Stopwatch.Frequency));
      lock (this.gate)
      {
        // Disposal during the observer calls is detected here, so the timer is not re-armed.
        if (this.timer == null)
        {
          if (Log.IsDebugEnabled)
            Log.Debug($"{StringLookup.GetString(46855)}{this}{StringLookup.GetString(46551)}");
          return;
        }
        // With a 1000 ms period and compensation on, 300 ms of work gives a 700 ms delay, and 1200
        // ms of work gives 0, so the next tick fires at once. Without compensation the delay is
        // always 1000 ms.
        TimeSpan nextDelay = TimeSpan.FromMilliseconds(this.compensateForExecutionTime ? Math.Max(0.0, this.period.TotalMilliseconds - elapsed.TotalMilliseconds) : this.period.TotalMilliseconds);
        if (Log.IsDebugEnabled)
          Log.Debug($"{StringLookup.GetString(46855)}{this}{StringLookup.GetString(45720)}{nextDelay}");
        // A period of zero keeps the timer one-shot.
        this.timer.Change(nextDelay, TimeSpan.Zero);
      }
    }
    catch (Exception ex)
    {
      if (Log.IsWarnEnabled)
        Log.Warn($"{StringLookup.GetString(46855)}{this}{StringLookup.GetString(45606)}", ex);
      // The re-arm step above was not reached, so no further ticks fire after an error.
      this.ticks.OnError(ex);
    }
    finally
    {
      if (Log.IsDebugEnabled)
        Log.Debug($"{StringLookup.GetString(46855)}{this}{StringLookup.GetString(48662)}{elapsed.TotalMilliseconds.ToString(StringLookup.GetString(47602))}{StringLookup.GetString(47560)}");
    }
  }

  public IDisposable Subscribe(IObserver<long> observer)
  {
    // Each observer call runs while holding the gate lock, so notifications are serialised with
    // disposal and with the timer changes.
    return Observable.Synchronize(this.ticks, this.gate).Subscribe(observer);
  }

  protected override void FormatToString(ToStringBuilder builder)
  {
    base.FormatToString(builder);
    builder.Append(this.description.Value);
  }
}
