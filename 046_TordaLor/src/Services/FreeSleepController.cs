/*
 * Provides a process-wide sleep controller with a replaceable sleep provider, and a timer that
 * publishes increasing tick numbers as an observable. FreeSleepController is a lazily created
 * singleton that starts with a thread-sleep provider and lets callers swap it.
 * ReactiveTimerSubject fires once after the initial due time and pauses its native timer while
 * subscribers handle each tick. It then re-arms the timer for one further shot. One lock object
 * guards both the native timer and delivery to subscribers, so disposal waits for a tick that is
 * being delivered, and a disposed timer is not re-armed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using DynamicData;
using DynamicData.Kernel;
using KellermanSoftware.CompareNetObjects;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class FreeSleepController : ISleepController
    {
        private static readonly IFluentLog Log = typeof(FreeSleepController).PrepareLogger();

        /// <summary>
        /// Lazy's default thread-safety mode builds the instance only once, even when several
        /// threads first read Instance at the same time.
        /// </summary>
        private static readonly Lazy<FreeSleepController> LazyInstance = new(() => new FreeSleepController());
        private ISleepProvider provider;

        private FreeSleepController()
        {
            Provider = new ThreadSleepProvider();
        }
        
        public static FreeSleepController Instance => LazyInstance.Value;

        public ISleepProvider Provider
        {
            get => provider;
            private set => provider = value;
        }

        /// <summary>
        /// Rejects null so that Provider keeps holding a usable provider, and logs both the old and
        /// the new value.
        /// </summary>
        public void SetProvider(ISleepProvider sleepProvider)
        {
            if (sleepProvider == null)
            {
                throw new ArgumentNullException(nameof(sleepProvider));
            }
            Log.Info($"Changing sleep provider from {Provider} to {sleepProvider}");
            Provider = sleepProvider;
        }
    }

    internal sealed class ReactiveTimerSubject : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(ReactiveTimerSubject).PrepareLogger();
        private readonly TimeSpan dueTime;
        private readonly bool fixedSchedule;

        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object subjectGate = new();

        private readonly Lazy<string> toStringValue;
        /// <summary>
        /// Tick counter whose first published value is 0. Ticks do not overlap, because the timer
        /// is stopped while a tick is being published.
        /// </summary>
        private long nextId;
        private Timer timer;
        
        private readonly string name;

        public ReactiveTimerSubject(string name, TimeSpan initialDueTime, TimeSpan dueTime, bool fixedSchedule)
        {
            string GetToStringValue()
            {
                var stringName = !string.IsNullOrEmpty(name) ? "[unnamed: " + name : name;
                if (initialDueTime != TimeSpan.Zero)
                {
                    return $"Timer {stringName} change wait time: {initialDueTime.TotalMilliseconds:F0} ms, due after {dueTime.TotalMilliseconds:F0} ms";
                }

                return $"Timer {stringName} change wait time: {dueTime.TotalMilliseconds:F0} ms";
            }
            
            this.name = name;
            // Must be assigned before the log call below, since formatting this instance reads
            // toStringValue.
            toStringValue = new Lazy<string>(GetToStringValue);
            Log.Debug($"Scheduling timer {this}");

            this.dueTime = dueTime;
            this.fixedSchedule = fixedSchedule;
            // The period is infinite, so the timer fires only once, and OnTick re-arms it after
            // each tick.
            timer = new Timer(OnTick, default, initialDueTime, Timeout.InfiniteTimeSpan);
            // Disposal takes the same lock as OnTick and Subscribe, so it waits for a delivery in
            // progress. Setting the timer to null tells OnTick to skip both publishing and
            // re-arming.
            Disposable.Create(
                () =>
                {
                    Log.Debug($"Disposing timer {this}");
                    lock (subjectGate)
                    {
                        Log.Debug($"Disposing timer {this}, native timer: {timer}");
                        timer?.Dispose();
                        timer = null;
                    }
                }).AddTo(Anchors);
        }

        public string TimerName => name;

        private void OnTick(object state)
        {
            var timerElapsed = TimeSpan.Zero;
            try
            {
                Log.Debug($"Timer {this} tick event");
                lock (subjectGate)
                {
                    if (timer is null)
                    {
                        Log.Debug($"Timer {this} has no underlying Timer set - skipping tick");
                        return;
                    }
                    
                    Log.Debug($"Disabling local timer {this}");
                    // Stops the timer so that a slow subscriber cannot cause a second tick to run
                    // at the same time.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                var delayStart = Stopwatch.GetTimestamp();
                
                Log.Debug($"Start publishing tick event for timer {this}");
                subject.OnNext(nextId++);
                Log.Debug($"Finished publishing tick event for timer {this}");

                timerElapsed = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - delayStart) / (float)Stopwatch.Frequency);

                lock (subjectGate)
                {
                    if (timer is null)
                    {
                        Log.Debug($"Timer {this} has no underlying Timer set - skipping timer restart");
                        return;
                    }
                    // With fixedSchedule, the time spent in subscribers is subtracted. For
                    // example, a dueTime of 1000 ms and a 300 ms handler give 700 ms, while a 1200
                    // ms handler gives 0 and the timer fires at once. Without fixedSchedule, the
                    // full 1000 ms follows each tick.
                    var adjustedSchedule = TimeSpan.FromMilliseconds(fixedSchedule ? Math.Max(0, dueTime.TotalMilliseconds - timerElapsed.TotalMilliseconds) : dueTime.TotalMilliseconds);
                    Log.Debug($"Re-scheduling local timer {this} with new time {adjustedSchedule}");
                    // A zero period makes this another single shot.
                    timer.Change(adjustedSchedule, TimeSpan.Zero);
                } 
            }
            catch (Exception e)
            {
                Log.Warn($"Ticking exception, will no longer tick, timer: {this}", e);
                // OnError ends the sequence for all subscribers, and since this path skips
                // re-arming, ticking stops.
                subject.OnError(e);
            }
            finally
            {
                Log.Debug($"Done processing tick event on timer {this}, total action elapsed: {timerElapsed.TotalMilliseconds:F0}ms");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Delivery runs under subjectGate, the same lock that guards the timer.
            return subject.Synchronize(subjectGate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(toStringValue.Value);
        }
    }
}
