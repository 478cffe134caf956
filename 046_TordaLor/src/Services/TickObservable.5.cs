/*
 * Emits a counter 0, 1, 2… to subscribers from a System.Threading.Timer that is used as a one-shot
 * and re-armed after each tick, so ticks do not overlap. Each tick disarms the timer, pushes the
 * next value, measures how long the subscribers took, then schedules the next tick a full period
 * later, or period minus that time when adjusting for tick duration. syncRoot is shared by the
 * re-arming, the disposal anchor and subscriber delivery, so disposal cannot interleave with a
 * re-arm.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;
namespace TordaLor.Services
{
    internal sealed class TickObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TickObservable).PrepareLogger();
        private readonly TimeSpan period;
        private readonly bool adjustForTickDuration;
        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object syncRoot = new();

        private long counter;

        private Timer _systemTimer;

        private readonly string name;
        private readonly Lazy<string> toString;

        public TickObservable(string name, TimeSpan dueTime, TimeSpan period, bool adjustForTickDuration)
        {
            this.name = name;
            // Built once on first use; the dueTime part is left out when it is zero.
            toString = new Lazy<string>(() => $@"[{(string.IsNullOrEmpty(this.name) ? this.name: $"Unknown:{this.name}")}" + (dueTime != TimeSpan.Zero ? $" dueTime: {dueTime.TotalMilliseconds:F0}ms": null) + $" period: {period.TotalMilliseconds:F0}ms]");
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Creating timer...");
            this.period = period;
            this.adjustForTickDuration = adjustForTickDuration;
            
            // An infinite period makes the first callback fire once after dueTime; OnTimerTick
            // re-arms the timer itself.
            _systemTimer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(Timeout.Infinite));
            Anchors.Add(Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer: {this}");
                // The nulled field is what OnTimerTick checks under the same lock, so a tick in
                // flight sees the disposal and stops re-arming.
                lock (syncRoot)
                {
                    _systemTimer?.Dispose();
                    _systemTimer = null;
                }
            }));
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Created timer");
        }

        public string TimerName => name;

        private void OnTimerTick(object state)
        {
            var timeTaken = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer tick");
                lock (syncRoot)
                {
                    if (_systemTimer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] No timer");
                        return;
                    }

                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Stopping timer");
                    // Disarming before emitting keeps a slow subscriber from letting another
                    // callback start while this one runs.
                    _systemTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                var tickStarted = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Emitting next tick");
                subject.OnNext(counter++);
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Emitted next tick");
                
                // Stopwatch ticks divided by Frequency give seconds; for example, 5,000 ticks at
                // 10,000,000 per second is 0.5 ms.
                timeTaken = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - tickStarted) / (float)Stopwatch.Frequency);
                lock (syncRoot)
                {
                    if (_systemTimer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] No timer");
                        return;
                    }
                    // With a 1000 ms period and a 300 ms tick, adjusting waits 700 ms; a tick
                    // longer than the period clamps to 0 and fires at once.
                    var nextTickTimeout = TimeSpan.FromMilliseconds(adjustForTickDuration ? Math.Max(0,period.TotalMilliseconds - timeTaken.TotalMilliseconds) : period.TotalMilliseconds);
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Sleeping for {nextTickTimeout}");
                    // A zero period keeps the timer one-shot again.
                    _systemTimer.Change(nextTickTimeout, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if(Log.IsWarnEnabled) Log.Warn($"[{this}] Timer tick failed", ex);
                // Any failure, including one thrown by a subscriber, errors the subject; the timer
                // stays disarmed, so ticking ends.
                subject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Finished ticking in {timeTaken.TotalMilliseconds:F0}ms");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronizing on the shared syncRoot serializes delivery to this observer with the
            // timer's locked sections.
            return subject.Synchronize(syncRoot).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(toString.Value);
        }
    }
}
