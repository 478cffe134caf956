/*
 * Holds four helpers: a comparer plug-in for CompareNetObjects that matches one exact type, a
 * lazily created singleton holding a replaceable sleep provider, an observable timer, and a short
 * ID generator. The timer runs as a one-shot that re-arms itself after each tick, so ticks never
 * overlap. Its disposal and its subscriber delivery share one lock. The ID generator joins an
 * optional UTC timestamp with a random 12-character ID.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using shortid;
using shortid.Configuration;

namespace TordaLor.Services;

/// <summary>
/// Handles values of exactly type T with T's default equality, so a pair is only flagged when the
/// values differ.
/// </summary>
internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type TypeOfT = typeof(T);
    private static readonly IEqualityComparer<T> ValueComparer = EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer) : base(rootComparer)
    {
    }

    /// <summary>
    /// Both sides must be exactly T. Subclasses or interface-typed pairs fall through to other
    /// comparers.
    /// </summary>
    public override bool IsTypeMatch(Type type1, Type type2)
    {
        var t1Match = type1 == TypeOfT;
        var t2Match = type2 == TypeOfT;

        var result = t1Match && t2Match; 
        return result;
    }

    public override void CompareType(CompareParms parms)
    {
        if (parms.Object1 == null || parms.Object2 == null)
        {
            return;
        }

        // Pattern matching both unwraps boxed values and skips any pair that is not really T.
        if (parms.Object1 is not T value1 || parms.Object2 is not T value2)
        {
            return;
        }

        var areEqual = ValueComparer.Equals(value1, value2);
        if (areEqual)
        {
            return;
        }
        AddDifference(parms);
    }
}

internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// Lazy creates the single instance on first access to Instance.
    /// </summary>
    private static readonly Lazy<SleepController> InstanceSupplier = new Lazy<SleepController>(() => new SleepController());

    private ISleepProvider sleepProvider;

    private SleepController()
    {
        Provider = new SleepProvider();
    }

    public static SleepController Instance => InstanceSupplier.Value;

    public ISleepProvider Provider {
        get => sleepProvider;
        private set => sleepProvider = value;
    }

    /// <summary>
    /// Null is rejected so Provider is never null. The constructor sets the default SleepProvider.
    /// </summary>
    public void SetProvider(ISleepProvider provider)
    {
        if (provider == null)
        {
            throw new ArgumentNullException(nameof(provider));
        }

        Log.Info($"Switching outdated cache provider ({Provider} => {provider})");
        Provider = provider;
    }
}

/// <summary>
/// Emits a counter from 0 on each tick. Each tick's delay is counted from the end of the previous
/// tick's subscriber work, not from a fixed schedule.
/// </summary>
internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
    private readonly TimeSpan interval;
    private readonly object syncObject = new object();

    private readonly System.Reactive.Subjects.ISubject<long> subject = new System.Reactive.Subjects.Subject<long>();

    private readonly bool syncronizeResumeWithExecutionTime;
    private readonly Lazy<string> toStringValue;
    private readonly string uniqueId;
    private long callbackCounter;
    private Timer? timer;

    public TimerObservable(string uniqueId, TimeSpan dueTime, TimeSpan interval, bool syncronizeResumeWithExecutionTime)
    {
        this.uniqueId = uniqueId;

        // to ensure that timer start is not delayed by FormatToString
        toStringValue = new Lazy<string>(() =>
        {
            // A null or empty id is used as is. Otherwise it gets the "#UniqueId:" prefix.
            var name = string.IsNullOrEmpty(uniqueId) ? uniqueId : "#UniqueId:" + uniqueId;
            return dueTime == TimeSpan.Zero
                ? $"{name} Timer.Interval:{interval.TotalMilliseconds:F0}ms"
                : $"{name} Timer.Due: {dueTime.TotalMilliseconds:F0}ms, Timer.Interval:{interval.TotalMilliseconds:F0}ms";
        });

        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Spawning new periodic timer");
        this.interval = interval;
        this.syncronizeResumeWithExecutionTime = syncronizeResumeWithExecutionTime;

        // An infinite period makes this a one-shot timer; TimerCallback re-arms it after each
        // tick.
        timer = new Timer(TimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));

        // Disposal clears the timer under syncObject. A callback that sees null stops and never
        // re-arms.
        Disposable.Create(() =>
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer: {timer}");
            lock (syncObject)
            {
                timer?.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
    }

    public string TimerName => uniqueId;

    private void TimerCallback(object? state)
    {
        var counter = new Stopwatch();
        try
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer event");
            lock (syncObject)
            {
                if (this.timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer is disposed, skipping callback");
                    return;
                }

                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Suspending timer");
                // Suspends the timer while subscribers run, so a slow subscriber cannot cause
                // overlapping callbacks.
                this.timer.Change(-1, -1);
            }

            counter.Restart();

            if (Log.IsDebugEnabled) Log.Debug($"[{this}] onNext");
            // Runs outside the lock because Subscribe's Synchronize wrapper takes syncObject
            // itself. Disposal therefore waits for delivery in progress.
            subject.OnNext(callbackCounter++);
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] onNext finished");

            counter.Stop();
            lock (syncObject)
            {
                if (this.timer == null)
                {
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer is disposed, skipping callback");
                    return;
                }

                // With synchronization on, subscriber time is taken off the interval. With a
                // 1000ms interval and 300ms of work, the next tick is in 700ms. With 1500ms of
                // work it is clamped to 0 and fires at once.
                var resumeWith = syncronizeResumeWithExecutionTime ? TimeSpan.FromMilliseconds(Math.Max(0, interval.TotalMilliseconds - counter.Elapsed.TotalMilliseconds)) : interval;
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Resuming timer in {resumeWith}");

                // A zero period keeps it a one-shot, so the next callback re-arms again.
                this.timer.Change(resumeWith, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled) Log.Warn($"[{this}] Failed to complete", ex);
            // An exception skips the re-arm above, so the timer stops and subscribers get the
            // error.
            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Finished execution, stats: execution time: {counter.Elapsed.TotalMilliseconds:F1}ms");
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each observer is wrapped to receive notifications under syncObject, the same lock the
        // timer state uses.
        return subject.Synchronize(syncObject).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder formatter)
    {
        base.FormatToString(formatter);

        // The description is built once, on first formatting, and reused after that.
        formatter.Append(toStringValue.Value);
    }
}

internal sealed class ShortIdGenerator : IUniqueIdGenerator
{
    private static readonly GenerationOptions GenerationOptions = new GenerationOptions
    {
        UseSpecialCharacters = false,
        UseNumbers = true,
        Length = 12
    };

    private readonly IClock clock;

    public ShortIdGenerator(IClock clock)
    {
        this.clock = clock;
        // Limits generated IDs to digits, lowercase letters and underscore.
        ShortId.SetCharacters("0123456789abcdefghijklmnopqrstuvwxyz_");
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool timePrefix)
    {
        // MMddHHmmss adds 10 characters, so a timestamped ID is 10 + 12 = 22 characters.
        var prefix = !timePrefix ? "" : $"{clock.UtcNow:MMddHHmmss}";
        return prefix + GenerateId();
    }

    /// <summary>
    /// The caller's prefix comes before the timestamp, giving prefix + timestamp + random part.
    /// </summary>
    public string Next(string prefix)
    {
        return prefix + Next();
    }

    private static string GenerateId()
    {
        return ShortId.Generate(GenerationOptions);
    }
}
