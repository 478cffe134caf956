/*
 * Emits an increasing tick count to subscribers from a one-shot System.Threading.Timer that is
 * re-armed after each tick, so ticks never overlap. Each callback disables the timer under the
 * sync lock, notifies observers, then computes the next delay and re-arms the timer under the lock
 * again. Disposal through Anchors sets the timer to null under the same lock, and both checks in
 * the callback then stop.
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
    internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();
        private readonly TimeSpan interval;
        private readonly bool usePreciseTimingCorrection;

        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object sync = new();
        private long tickCount;
        private Lazy<string> toString;
        private System.Threading.Timer timer;
        
        public TimerObservable(string name, TimeSpan dueTime, TimeSpan interval, bool usePreciseTimingCorrection)
        {
            var timerName = name;
            toString = new Lazy<string>(() => string.IsNullOrEmpty(timerName) ? $"Unnamed({timerName})" : timerName);
            Log.Debug(() => $"Created new timer {this}");
            this.interval = interval;
            this.usePreciseTimingCorrection = usePreciseTimingCorrection;
            // Registered on Anchors so disposing this object stops the timer, and the null check
            // makes repeated disposal harmless.
            Disposable.Create(() =>
            {
                Log.Debug(() => $"Disposing timer {this}, timer - {timer}");
                lock (sync)
                {
                    if (timer == null)
                    {
                        return;
                    }
                    timer.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
            TimerName = name;
            // A period of -1 milliseconds makes the first firing, after dueTime, a single shot,
            // and later firings come only from the Change call in TimerCallback.
            timer = new System.Threading.Timer(TimerCallback, null, dueTime, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName { get; }
        
        private void TimerCallback(object state)
        {
            var timeElapsed = TimeSpan.Zero;
            try
            {
                Log.Debug(() => $"[{this}] Timer ticked");

                TimeSpan nextTickDelay;
                lock (sync)
                {
                    if (timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer is not initialized, exiting");
                        return;
                    }

                    Log.Debug(() => $"[{this}] Disabling timer");
                    // Stopping the timer before notifying means a slow observer cannot cause a
                    // second callback to run alongside this one.
                    timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                var nextTick = Stopwatch.GetTimestamp();
                Log.Debug(() => $"[{this}] Notifying observers");
                // The first value emitted is 0. Delivery takes the sync lock through Synchronize,
                // so disposal waits for a notification in progress to finish.
                subject.OnNext(tickCount++);
                Log.Debug(() => $"[{this}] Observers notified");
                
                timeElapsed = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - nextTick) / Stopwatch.Frequency);
                lock (sync)
                {
                    if (timer == null)
                    {
                        Log.Debug(() => $"[{this}] Timer is not initialized, exiting");
                        return;
                    }
                    // With correction, the time spent notifying is subtracted from the interval
                    // and clamped at zero: with a 1000 ms interval, 300 ms spent notifying gives a
                    // 700 ms wait and 1200 ms gives 0. Without correction, the full interval is
                    // waited after notifying.
                    nextTickDelay = TimeSpan.FromMilliseconds(usePreciseTimingCorrection ? Math.Max(0, interval.TotalMilliseconds - timeElapsed.TotalMilliseconds) : interval.TotalMilliseconds);
                    Log.Debug(() => $"[{this}] Resetting timer to fire after {nextTickDelay}");
                    timer.Change(nextTickDelay, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                Log.Warn($"[{this}] Exception occured during timer tick", ex);
                // An exception, for example one thrown by an observer, ends the sequence with
                // OnError, and the timer stays disabled because it is not re-armed.
                subject.OnError(ex);
            }
            finally
            {
                Log.Debug(() => $"[{this}] Timer callback done in {timeElapsed.TotalMilliseconds:F0}ms");
            }
        }
        
        public IDisposable Subscribe(IObserver<long> observer)
        {
            return subject.Synchronize(sync).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder toStringBuilder)
        {
            base.FormatToString(toStringBuilder);
            toStringBuilder.Append(toString.Value);
        }
    }
}
