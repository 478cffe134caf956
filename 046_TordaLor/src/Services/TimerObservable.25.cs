/*
 * Publishes an increasing counter to subscribers from a System.Threading.Timer that is re-armed by
 * hand after each tick rather than running periodically. Each tick stops the timer under
 * _lockObject, publishes outside the lock, then re-arms it under the lock. Disposal nulls _timer
 * under the same lock, which is how a tick in progress notices it should stop. With dynamic
 * interval on, the time spent publishing is subtracted from the next wait.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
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
        private readonly TimeSpan _dueTime;
        private readonly bool _dynamicInterval;
        private readonly ISubject<long> _subject = new Subject<long>();
        private readonly object _lockObject = new();
        private readonly Lazy<string> _timerToString;
        /// <summary>
        /// Starts at zero and is post-incremented, so the first published value is 0.
        /// </summary>
        private long _counter;
        private Timer _timer;
        private readonly string _name;

        public TimerObservable(string name, TimeSpan dueTime, TimeSpan period, bool dynamicInterval)
        {
            _name = name;
            // _dueTime holds the period argument and is the wait used for every reschedule after
            // the first tick.
            _dueTime = period;
            _dynamicInterval = dynamicInterval;
            
            _timerToString = new Lazy<string>(() =>
            {
                // A null or empty name gives no prefix; otherwise the name and a space lead the
                // text.
                var prefix = string.IsNullOrEmpty(_name) ? null : $"{_name} ";
                if (dueTime == TimeSpan.Zero)
                {
                    // For example, name "poll", zero dueTime and a 250 ms period give "poll
                    // Interval: 250ms".
                    return $"{prefix}Interval: {(int)period.TotalMilliseconds}ms";
                }
                    
                return $"{prefix}Delay: {(int)dueTime.TotalMilliseconds}ms, Interval: {(int)period.TotalMilliseconds}ms";
            });
            
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Creating timer");
            // The -1 ms period makes this one-shot: the first tick fires after dueTime and nothing
            // repeats unless OnTimerTick calls Change.
            _timer = new Timer(OnTimerTick, null, dueTime, TimeSpan.FromMilliseconds(-1));
            Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Disposing timer");
                lock (_lockObject)
                {
                    _timer?.Dispose();
                    _timer = null;
                }
            }).AddTo(Anchors);
        }
        
        public string TimerName => _name;

        private void OnTimerTick(object state)
        {
            var timeSpent = TimeSpan.Zero;
            long nowTicks;
            try
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer ticked");
                
                lock (_lockObject)
                {
                    // A null _timer means the cleanup already ran, so there is nothing left to
                    // stop or reschedule.
                    var isDisposed = _timer == null;
                    if (isDisposed)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer is disposed, exiting");
                        return;
                    }

                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] Cancelling timer execution");
                    // Halts the timer before publishing so a slow subscriber cannot cause
                    // overlapping ticks.
                    _timer.Change(Timeout.Infinite, Timeout.Infinite);
                }

                nowTicks = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Publishing timer global tick");
                _subject.OnNext(_counter++);
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Published timer global tick");
                
                // The stopwatch tick difference divided by Frequency gives seconds elapsed while
                // subscribers ran.
                timeSpent = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - nowTicks) / (float)Stopwatch.Frequency);

                lock (_lockObject)
                {
                    var isDisposed = _timer == null;
                    if (isDisposed)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] Timer was disposed while publishing tick");
                        return;
                    }
                    
                    // With a 100 ms period and 30 ms spent publishing, dynamic mode waits 70 ms;
                    // if publishing took 150 ms, Max clamps the wait to 0.
                    var delay = TimeSpan.FromMilliseconds(_dynamicInterval ? Math.Max(0, _dueTime.TotalMilliseconds - timeSpent.TotalMilliseconds) : _dueTime.TotalMilliseconds);
                    if(Log.IsDebugEnabled) Log.Debug($"[{this}] Rescheduling timer tick in {delay}");
                    // A zero period turns off periodic signaling, so each tick again fires only
                    // once.
                    _timer.Change(delay, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled) Log.Warn($"[{this}] Timer exception", ex);
                // The reschedule is skipped on this path, so the timer stays stopped and the
                // subject is terminated with the error.
                _subject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] Finished timer execution (took {timeSpent.TotalMilliseconds:F1}ms)");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronize takes _lockObject around each notification, so observer calls are
            // serialized with the tick and dispose sections.
            return _subject.Synchronize(_lockObject).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(_timerToString.Value);
        }
    }
}
