/*
 * Exposes a timer as an observable stream of tick indices, plus a comparer plug-in that judges
 * values of one type by default equality. The timer is armed to fire once after the initial
 * interval. Each callback stops it under `_gate` and pushes the next index to subscribers
 * synchronously. It then times how long they took and arms one more single fire, so ticks never
 * overlap. Disposal sets `_timer` to null under the same lock, and the callback checks for this
 * before and after notifying. An exception thrown from a subscriber ends the stream with OnError.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

/// <summary>
/// Treats two values of exactly type T as a single unit compared with
/// EqualityComparer&lt;T&gt;.Default, rather than member by member, and records a difference only
/// when they are unequal.
/// </summary>
internal sealed class EqualityComparerTypeComparer<T> :
    BaseTypeComparer
{
    private static readonly Type TargetType = typeof(T);
    private static readonly IEqualityComparer<T> Comparer = EqualityComparer<T>.Default;

    public EqualityComparerTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == TargetType && type2 == TargetType;
    }

    public override void CompareType(CompareParms parms)
    {
        // If either side is null, this comparer records nothing.
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        if (parms.Object1 is not T type1 || parms.Object2 is not T type2)
        {
            return;
        }

        if (Comparer.Equals(type1, type2))
        {
            return;
        }

        base.AddDifference(parms);
    }
}

internal sealed class SequentialTimer :
    DisposableReactiveObject,
    IObservable<long>
{
    private static readonly IFluentLog Log = typeof(SequentialTimer).PrepareLogger();
    private readonly TimeSpan _executionInterval;
    private readonly bool _preserveTimerInterval;
    /// <summary>
    /// Callbacks never overlap, so OnNext is never called concurrently on this subject.
    /// </summary>
    private readonly ISubject<long> _ticks = new Subject<long>();
    /// <summary>
    /// Guards `_timer` against disposal. Subscribe also passes it to Synchronize, so each observer
    /// call holds this same lock.
    /// </summary>
    private readonly object _gate = new();
    private readonly Lazy<string> _description;
    private readonly string _timerName;
    /// <summary>
    /// Starts at 0 and is only advanced inside the callback.
    /// </summary>
    private long _tickIndex;
    private Timer _timer;

    public SequentialTimer(string timerName, TimeSpan timerInterval, TimeSpan executionInterval, bool preserveTimerInterval)
    {
        _timerName = timerName;
        // Builds the text once, on first use. For example, name "poll", execution 250ms and timer
        // 1000ms give "Name=poll, Exec=250.0->1000.0ms". A zero timer interval gives "Name=poll,
        // Exec=250.0". A null or empty name is left as it is.
        _description = new Lazy<string>(() =>
        {
            var name = string.IsNullOrEmpty(timerName)
                ? timerName
                : "Name=" + timerName;
            return timerInterval == TimeSpan.Zero
                ? $"{name}, Exec={executionInterval.TotalMilliseconds:F1}"
                : $"{name}, Exec={executionInterval.TotalMilliseconds:F1}->{timerInterval.TotalMilliseconds:F1}ms";
        });

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"[{this}] Starting timer in suspended state...");
        }

        _executionInterval = executionInterval;
        _preserveTimerInterval = preserveTimerInterval;
        // Registered in Anchors. The lock keeps disposal from interleaving with the stop or re-arm
        // steps in the callback.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Disposing timer ({this})...");
            }

            lock (_gate)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"Disposing timer ({this}), timer object: {_timer}");
                }

                _timer?.Dispose();
                _timer = null;
            }
        }).AddTo(Anchors);
        // Infinite period means one fire after timerInterval; a zero interval fires at once. Every
        // later fire comes from the callback re-arming it.
        _timer = new Timer(HandleTimerCallback, null, timerInterval, Timeout.InfiniteTimeSpan);
    }

    public string TimerName => _timerName;

    private void HandleTimerCallback(
        object state)
    {
        TimeSpan elapsed = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Timer entry...");
            }

            lock (_gate)
            {
                if (_timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Skipping execution - dispose section entered");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Stopping timer to wait for execution...");
                }

                // Stopping the timer before notifying keeps a slow subscriber from triggering
                // another callback mid-run.
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            long timestamp = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Executing timer callback...");
            }

            // Runs subscribers on the timer thread, so `elapsed` includes their work.
            _ticks.OnNext(_tickIndex++);
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Callback execution done");
            }

            elapsed = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - timestamp) / Stopwatch.Frequency);
            lock (_gate)
            {
                // Disposal may have happened while subscribers ran; in that case the timer is not
                // re-armed.
                if (_timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Callback execution done - skipping repeated execution - dispose section entered");
                    }

                    return;
                }

                // With a 1000ms execution interval and a 300ms callback, preserving gives 700ms
                // and not preserving gives 1000ms. A 1200ms callback clamps to 0ms.
                TimeSpan timeSpan = TimeSpan.FromMilliseconds(_preserveTimerInterval
                                                                  ? Math.Max(0.0,
                                                                             _executionInterval.TotalMilliseconds -
                                                                             elapsed.TotalMilliseconds)
                                                                  : _executionInterval.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Callback execution done - starting timer after {timeSpan}");
                }

                // A zero period again means a single fire; the next callback re-arms it.
                _timer.Change(timeSpan, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"[{this}] Exception occured while handling timer execution, marking rx observable as OnError...", ex);
            }

            // The timer stays stopped from the earlier Change call, so no further ticks follow the
            // error.
            _ticks.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[{this}] Timer execution done in {elapsed.TotalMilliseconds:F1}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        return _ticks.Synchronize(_gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder stringBuilder)
    {
        base.FormatToString(stringBuilder);
        // Appended to ToString, which every log line here embeds as `[{this}]`.
        stringBuilder.Append(_description.Value);
    }
}
