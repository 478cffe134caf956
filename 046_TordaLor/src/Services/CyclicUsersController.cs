/*
 * Provides three services: a lazily created singleton that holds a replaceable sleep provider, a
 * self-rearming timer exposed as an observable tick counter, and a generator of short alphanumeric
 * ids with an optional UTC date prefix. The timer stops itself before each tick and pushes the
 * tick to its subscribers. It then rearms once under a shared lock, so ticks never overlap and a
 * disposed timer is never restarted.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Threading;
using JetBrains.Annotations;
using log4net;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class SleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(SleepController).PrepareLogger();
        /// <summary>
        /// Lazy in its default mode builds the instance once, even when several threads read
        /// Instance at the same time.
        /// </summary>
        private static readonly Lazy<SleepController> SleepControllerInstance = new Lazy<SleepController>(() => new SleepController());

        private ISleepProvider sleepProvider;

        private SleepController()
        {
            // Starts with the stopwatch-based provider, so Provider is set before any caller can
            // read it.
            Provider = new StopwatchSleepProvider();
        }

        public static SleepController Instance => SleepControllerInstance.Value;

        public ISleepProvider Provider
        {
            get => sleepProvider;
            private set => sleepProvider = value;
        }

        public void SetProvider([NotNull] ISleepProvider newProvider)
        {
            // Null is rejected before logging or assignment, so Provider is never null.
            if (newProvider == null)
            {
                throw new ArgumentNullException(nameof(newProvider));
            }

            Log.Info($@"[CYCLE DEBUG] Set sleep provider (prev: {Provider}, new: {newProvider})");
            Provider = newProvider;
        }
    }

    /// <summary>
    /// Emits 0, 1, 2 and onward each time a one-shot timer fires. Each firing schedules the next
    /// one, so the next due time depends on how long the subscribers took.
    /// </summary>
    internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

        /// <summary>
        /// Holds the period passed to the constructor, not its due time. Only the first firing uses
        /// the constructor's due time.
        /// </summary>
        private readonly TimeSpan dueTime;
        private readonly bool reuseTimer;
        private readonly ISubject<long> counter = new Subject<long>();
        /// <summary>
        /// Guards the timer against disposal racing a tick, and also serializes notifications to
        /// subscribers through Subscribe.
        /// </summary>
        private readonly object syncLock = new object();

        private long invokesCount;
        private readonly Lazy<string> ToStringValue;
        private Timer timer;

        public TimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool reuseTimer)
        {
            TimerName = name;
            ToStringValue = new Lazy<string>(() =>
            {
                var timerName = string.IsNullOrEmpty(name) ? name : "[anonymous:" + name;
                return dueTime == TimeSpan.Zero
                    ? $"{timerName} Period: {period.TotalMilliseconds:F1}ms"
                    : $"{timerName} DueTime: {dueTime.TotalMilliseconds:F1}ms Period: {period.TotalMilliseconds:F1}ms";
            });

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"[CYCLE DEBUG] SleepController {this} -> Loading..");
            }

            this.dueTime = period;
            this.reuseTimer = reuseTimer;
            // An infinite period makes the timer fire only once at dueTime. Each callback rearms
            // it itself.
            timer = new Timer(OnCyclicTimerInvoke, null, dueTime, TimeSpan.FromMilliseconds(Timeout.Infinite));
            // Disposal nulls the timer under the lock. A callback already running then sees null
            // and returns without rearming.
            Disposable.Create(() =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[DISP DEBUG] {this} -> Disposing timer");
                    }

                    lock (syncLock)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[DISP DEBUG] {this} -> Disposing {timer}");
                        }

                        timer?.Dispose();
                        timer = null;
                    }
                })
                .AddTo(Anchors);
        }

        public string TimerName { get; }

        private void OnCyclicTimerInvoke(object sender) {
            var operationTimer = TimeSpan.Zero;
            try {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[CYCLE DEBUG] SleepController {this} -> OnMove..");
                }

                lock (syncLock)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[CYCLE DEBUG] SleepController {this} -> Timer is Disposed, ignoring move..");
                        }

                        return;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[CYCLE DEBUG] SleepController {this} -> stop, move {invokesCount}");
                    }

                    // Stops the timer before notifying, so a slow subscriber cannot cause an
                    // overlapping callback.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                var timerStart = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[CYCLE DEBUG] SleepController {this} -> signalling");
                }

                // Post-increment passes the current count, so the first tick emits 0.
                counter.OnNext(invokesCount++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[CYCLE DEBUG] SleepController {this} -> signalled");
                }

                // Stopwatch ticks divided by Frequency give seconds. For example, 250,000 ticks at
                // a Frequency of 10,000,000 is 25 ms.
                operationTimer = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - timerStart) / Stopwatch.Frequency);
                lock (syncLock)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[CYCLE DEBUG] SleepController {this} -> Timer is Disposed, ignoring move..");
                        }

                        return;
                    }

                    // With reuseTimer, the subscribers' time is taken off the period. A 100 ms
                    // period with 30 ms of work gives 70 ms, and 130 ms of work clamps to 0 so the
                    // timer fires at once. Without reuseTimer, the full 100 ms is waited after the
                    // work.
                    var dueTime = TimeSpan.FromMilliseconds(reuseTimer ? Math.Max(0, this.dueTime.TotalMilliseconds - operationTimer.TotalMilliseconds) : this.dueTime.TotalMilliseconds);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[CYCLE DEBUG] SleepController {this} -> start: {dueTime}");
                    }

                    // A zero period keeps the timer one-shot, so only the next callback decides
                    // the firing after that.
                    timer.Change(dueTime, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"[CYCLE DEBUG] SleepController {this} -> Unhandled error occured while trying to signal for Move", ex);
                }

                // An exception skips rearming, which leaves the timer stopped, and OnError ends
                // the sequence for the current subscribers.
                counter.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[CYCLE DEBUG] SleepController {this} -> Move operation took: {operationTimer.TotalMilliseconds.ToString("F1")}ms");
                }
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Each notification to this observer takes syncLock, so disposal waits for any
            // delivery that is in progress.
            return counter.Synchronize(syncLock).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder stringBuilder)
        {
            base.FormatToString(stringBuilder);
            stringBuilder.Append(ToStringValue.Value);
        }
    }

    internal sealed class UniqueIdGenerator : IUniqueIdGenerator
    {
        /// <summary>
        /// Ids are 12 characters drawn only from letters and digits.
        /// </summary>
        private static readonly shortid.Configuration.GenerationOptions GenerationOptions = new shortid.Configuration.GenerationOptions {UseSpecialCharacters = false, UseNumbers = true, Length = 12};

        private readonly IClock clock;

        public UniqueIdGenerator(IClock clock)
        {
            this.clock = clock;
            // SetCharacters is static, so every construction sets the alphabet for all shortid
            // callers in the process.
            shortid.ShortId.SetCharacters(StringExtensions.AlphaNumeric);
        }
            
        public string Next()
        {
            return NextWithOptionalTimestamp(true);
        }

        public string NextWithOptionalTimestamp(bool addPrefix)
        {
            // The yyyy-MM-dd format adds ten characters directly before the 12-character id,
            // giving 22 in all. Passing false returns only the 12-character id.
            var datePrefix = !addPrefix
                ? string.Empty
                : $"{clock.UtcNow:yyyy-MM-dd}";
            var shortId = GenerateShortId();
            return datePrefix + shortId;
        }
            
        public string Next(string prefix)
        {
            // The caller's prefix comes first, then the date, then the id.
            return prefix + Next();
        }

        private static string GenerateShortId()
        {
            return shortid.ShortId.Generate(GenerationOptions);
        }  
    }
}
