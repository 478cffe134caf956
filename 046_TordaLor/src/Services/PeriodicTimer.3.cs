/*
 * Emits a counter, starting at 0, to subscribers on a one-shot timer that the callback re-arms
 * only after subscribers return, so ticks never overlap. The callback and disposal share the gate
 * lock: disposal nulls internalTimer under it, and the callback checks for null both before
 * stopping and before re-arming the timer.
 */
using System;

using System.Diagnostics;

using System.Reactive.Disposables;

using System.Reactive.Linq;

using System.Reactive.Subjects;

using System.Threading;


using log4net;

using TordaLor.Logging;

using TordaLor.Scaffolding;


namespace TordaLor.Services;

internal sealed class PeriodicTimer : DisposableReactiveObject, IObservable<long>

{

private static readonly IFluentLog Log = typeof(PeriodicTimer).PrepareLogger();



private readonly TimeSpan interval;

private readonly bool aligned;

private readonly ISubject<long> subject = new Subject<long>();

private readonly object gate = new object();

private readonly Lazy<string> toStringValue;

private long counter;

private Timer internalTimer;

private readonly string name;



public PeriodicTimer(string name, TimeSpan initialInterval, TimeSpan interval, bool aligned)

{

this.name = name;



toStringValue = new Lazy<string>(() =>

{

var timerName = string.IsNullOrEmpty(name) ? name : $"Unnamed timer #{name}";

return initialInterval == TimeSpan.Zero

? $"{timerName}, Interval: {interval.TotalMilliseconds:0}ms"

: $"{timerName}, Interval: {initialInterval.TotalMilliseconds:0}ms -> {interval.TotalMilliseconds:0}ms";

});

if (Log.IsDebugEnabled) Log.Debug($"Starting timer {this}");



this.interval = interval;

this.aligned = aligned;

// A period of -1 ms disables repetition, so the timer fires once after initialInterval and
// Callback schedules every later tick.
this.internalTimer = new Timer(Callback, null, initialInterval, TimeSpan.FromMilliseconds(-1.0));



// Tied to Anchors; once this has nulled internalTimer under gate, a running callback returns at
// its next null check instead of re-arming.
Disposable.Create(() =>

{

if (Log.IsDebugEnabled) Log.Debug($"Disposing timer {this}");

lock (gate)

{

if (Log.IsDebugEnabled) Log.Debug($"Disposing timer {this}, internal timer: {internalTimer}");

internalTimer?.Dispose();

internalTimer = null;

}

}).AddTo(Anchors);

}



public string TimerName => name;



private void Callback(object state)

{

var timeSpent = TimeSpan.Zero;

try

{

if (Log.IsDebugEnabled) Log.Debug($"Callback called on {this}");



lock (gate)

{

if (internalTimer == null)

{

if (Log.IsDebugEnabled) Log.Debug($"Internal timer is NULL on {this}");

return;

}



if (Log.IsDebugEnabled) Log.Debug($"Stopping timer {this}");

internalTimer.Change(-1, -1);

}

var start = Stopwatch.GetTimestamp();

if (Log.IsDebugEnabled) Log.Debug($"Calling subscribers on {this}");

subject.OnNext(counter++);



if (Log.IsDebugEnabled) Log.Debug($"Updating internal interval on {this}");

timeSpent = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - start) / (float)Stopwatch.Frequency);



lock (gate)

{

if (internalTimer == null)

{

if (Log.IsDebugEnabled) Log.Debug($"Internal timer is NULL on {this}");

return;

}



// Aligned timers subtract the handler's time: with a 1000 ms interval and 300 ms spent, the next
// delay is 700 ms, and 1200 ms spent clamps to 0. Otherwise the full interval follows the handler.
var nextTimerDelay = TimeSpan.FromMilliseconds(aligned ? Math.Max(0, interval.TotalMilliseconds - timeSpent.TotalMilliseconds) : interval.TotalMilliseconds);

if (Log.IsDebugEnabled) Log.Debug($"Calculated next timer delay on {this}: {nextTimerDelay}");

// A zero period keeps the timer single-shot, so the next callback must re-arm it again.
internalTimer.Change(nextTimerDelay, TimeSpan.Zero);

}

}

catch (Exception ex)

{

if (Log.IsWarnEnabled) Log.Warn($"Error on timer callback {this}", ex);

// An exception skips the re-arm, leaving the timer stopped, and OnError terminates the subject for
// all subscribers.
subject.OnError(ex);

}

finally

{

if (Log.IsDebugEnabled) Log.Debug($"[End] Callback called on {this} - Time Spent: {timeSpent.TotalMilliseconds:0}ms");

}

}



public IDisposable Subscribe(IObserver<long> observer)

{

// Synchronize holds gate while each observer runs, so disposal waits for an in-flight notification
// to finish.
return ((IObservable<long>)subject).Synchronize(gate).Subscribe(observer);

}



protected override void FormatToString(ToStringBuilder stb)

{

base.FormatToString(stb);

stb.Append(toStringValue.Value);

}

}
