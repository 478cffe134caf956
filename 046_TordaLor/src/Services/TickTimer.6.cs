/*
 * Four independent helpers live here: a CompareNetObjects comparer that matches one exact type and
 * records a difference when default equality fails, a lazily created singleton that holds a
 * replaceable sleep provider, and an observable tick timer. The timer fires once, pauses while
 * subscribers handle the tick, then schedules its next firing. The last helper is an id generator
 * that joins an optional UTC timestamp with a 12-character short id.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

/// <summary>
/// Matches only when both types are exactly T, so subclasses and other types go to other comparers.
/// </summary>
internal sealed class ExactTypeComparer<T> : BaseTypeComparer
{
    private static readonly Type ComparedType = typeof(T);
    private static readonly System.Collections.Generic.IEqualityComparer<T> ValueComparer = System.Collections.Generic.EqualityComparer<T>.Default;

    public ExactTypeComparer(RootComparer rootComparer)
        : base(rootComparer)
    {
    }

    public override bool IsTypeMatch(Type type1, Type type2)
    {
        return type1 == ComparedType && type2 == ComparedType;
    }

    public override void CompareType(CompareParms parms)
    {
        // Handle nulls
        if (parms.Object1 == null || parms.Object2 == null)
        {
            // A null on either side records nothing from this comparer.
            return;
        }

        T first;
        T second;

        var value = (object) parms.Object1;
        if (value is not T)
        {
            return;
        }

        first = (T) value;
        value = (object) parms.Object2;
        if (value is not T)
        {
            return;
        }

        second = (T) value;
        // Equal values add no difference; for T = int, 3 and 3 return here, while 3 and 4 fall
        // through to AddDifference.
        if (ValueComparer.Equals(first, second))
        {
            return;
        }

        // values are different, must specify
        base.AddDifference(parms);
    }
}

/// <summary>
/// Thread.Sleep() on steroids: allows to change sleep behavior statically
/// </summary>
internal sealed class SleepController : ISleepController
{
    private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
    /// <summary>
    /// The private constructor and Lazy together give one instance, built on the first read of
    /// Instance.
    /// </summary>
    private static readonly Lazy<SleepController> LazyInstance = new(() => new SleepController());
    private ISleepProvider provider;

    private SleepController()
    {
        // Sleeps use this default provider until SetProvider replaces it.
        Provider = new SleepProvider();
    }

    public static SleepController Instance => LazyInstance.Value;

    public ISleepProvider Provider { get => provider; private set => provider = value; }

    public void SetProvider(ISleepProvider newProvider)
    {
        if (newProvider == null)
        {
            throw new ArgumentNullException(StringLookup.Lookup(13858));
        }

        // The log runs before the assignment, so Provider here still names the old provider.
        Log.Info($"{StringLookup.Lookup(13888)}{Provider}{StringLookup.Lookup(13930)}{newProvider}");
        Provider = newProvider;
    }
}

internal sealed class TickTimer : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TickTimer).PrepareLogger();

    private readonly TimeSpan interval;
    private readonly bool compensateHandlerDuration;
    private readonly ISubject<long> ticks = new Subject<long>();
    /// <summary>
    /// Guards the timer field across ticks and disposal, and also serializes observer notifications
    /// through Synchronize.
    /// </summary>
    private readonly object gate = new();
    private readonly Lazy<string> description;

    private long counter;
    private Timer timer;
    private readonly string timerName;

    public TickTimer(string name, TimeSpan dueTime, TimeSpan period, bool compensate)
    {
        description = new Lazy<string>(
            delegate
            {
                // The lookup prefix is added only to a non-empty name; a null or empty name is
                // used unchanged.
                var displayName = string.IsNullOrEmpty(name) ? name : StringLookup.Lookup(13408) + name;
                // With a zero due time the text shows only the period; otherwise it shows both the
                // due time and the period.
                var result = dueTime == TimeSpan.Zero
                    ? $"{StringLookup.Lookup(13720)}{displayName}{StringLookup.Lookup(13410)}{period.TotalMilliseconds.ToString(StringLookup.Lookup(13716))}{StringLookup.Lookup(13727)}"
                    : $"{StringLookup.Lookup(13720)}{displayName}{StringLookup.Lookup(13410)}{dueTime.TotalMilliseconds.ToString(StringLookup.Lookup(13716))}{StringLookup.Lookup(13713)}{period.TotalMilliseconds.ToString(StringLookup.Lookup(13716))}{StringLookup.Lookup(13727)}";
                return result;
            });
        // Disposal nulls the timer under gate, so a tick already in progress sees null and does
        // not reschedule.
        Disposable.Create(() =>
        {
            lock (gate)
            {
                if (timer == null)
                {
                    return;
                }

                timer.Dispose();
                timer = null;
            }
        }).AddTo(Anchors);
        compensateHandlerDuration = compensate;
        timerName = name;
        interval = period;
        lock (gate)
        {
            // An infinite period makes the timer fire once; OnTimerTick re-arms it after each
            // tick, so ticks never overlap.
            timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
        }
    }

    public string TimerName => timerName;

    private void OnTimerTick(object state)
    {
        var elapsed = TimeSpan.Zero;
        try
        {
            lock (gate)
            {
                if (timer == null)
                {
                    return;
                }
                
                // Stops the timer while subscribers run, so a slow handler cannot trigger a second
                // callback.
                timer.Change(-1, -1);
            }

            var startTimestamp = Stopwatch.GetTimestamp();

            ticks.OnNext(counter++);
            // Converts elapsed Stopwatch ticks to seconds by dividing by Stopwatch.Frequency.
            elapsed = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - startTimestamp) / Stopwatch.Frequency);

            lock (gate)
            {
                if (timer == null)
                {
                    return;
                }
                
                // With an interval of 1000 ms and a 300 ms handler, compensation gives a next due
                // time of 700 ms; a 1200 ms handler is clamped to 0 and fires at once. Without
                // compensation the delay is always 1000 ms after the handler ends.
                var nextDue = TimeSpan.FromMilliseconds(
                    compensateHandlerDuration
                        ? Math.Max(0, interval.TotalMilliseconds - elapsed.TotalMilliseconds)
                        : interval.TotalMilliseconds);
                // A zero period keeps the timer one-shot, so the next tick arrives only through
                // this re-arming.
                timer.Change(nextDue, TimeSpan.Zero);
            }
        }
        catch (Exception e)
        {
            // A failure in a handler or in the timer calls reaches subscribers as OnError, and
            // this path does not re-arm the timer.
            ticks.OnError(e);
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Each observer call runs while holding gate, the same lock the timer callback and
        // disposal take.
        return ticks.Synchronize(gate).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);

        builder.Append(description.Value);
    }
}

internal sealed class UniqueIdGenerator : IUniqueIdGenerator
{
    /// <summary>
    /// Ids are 12 characters long, may contain digits, and contain no special characters.
    /// </summary>
    private static readonly shortid.Configuration.GenerationOptions GenerationOptions = new()
    {
        UseSpecialCharacters = false, UseNumbers = true, Length = 12
    };

    private readonly IClock clock;

    public UniqueIdGenerator(IClock clock)
    {
        this.clock = clock;
        // SetCharacters is static, so each new generator resets the alphabet that every ShortId
        // call shares.
        shortid.ShortId.SetCharacters(StringLookup.Lookup(13708));
    }

    public string Next()
    {
        return NextWithTimestamp(true);
    }

    public string NextWithTimestamp(bool includeTimestamp)
    {
        // The timestamp comes from the injected clock in UTC; without it the result is only the
        // short id.
        var prefix = includeTimestamp ? clock.UtcNow.ToString(StringLookup.Lookup(13630)) : "";
        return prefix + GenerateShortId();
    }

    public string Next(string prefix)
    {
        // The caller's prefix goes before the timestamp and the id.
        return prefix + Next();
    }

    private static string GenerateShortId()
    {
        return shortid.ShortId.Generate(GenerationOptions);
    }
}
