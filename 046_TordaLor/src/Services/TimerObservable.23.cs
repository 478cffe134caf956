/*
 * Emits 0, 1, 2 and onward to subscribers from a one-shot System.Threading.Timer that is re-armed
 * only after each emission finishes, so ticks never overlap. Each callback pauses the timer under
 * the sync lock, publishes the counter through the subject, then resumes it with the interval,
 * shortened by the emission time in catch-up mode. Disposal through Anchors nulls the timer under
 * the same lock. Callbacks check for that before and after emitting and stop.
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
        /// <summary>
        /// When true, the time spent emitting is subtracted from the next wait, keeping ticks
        /// roughly interval apart start to start; when false, the full interval follows each
        /// emission.
        /// </summary>
        private readonly bool isCatchUp;

        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object sync = new object();
        private readonly Lazy<string> name;

        /// <summary>
        /// Incremented without a lock, which relies on callbacks running one at a time because the
        /// timer is re-armed only after emission.
        /// </summary>
        private long counter;
        private Timer timer;
        private readonly string timerName;

        public TimerObservable(string timerName, TimeSpan delay, TimeSpan interval, bool catchUp)
        {
            this.timerName = timerName;

            // With name "poll", a delay of 500 ms and an interval of 1000 ms, this gives
            // "[poll]{500:1000}". A null or empty name with zero delay gives just "{1000}".
            name = new Lazy<string>(() =>
            {
                var name = string.IsNullOrEmpty(timerName) ? timerName : $"[{timerName}]";

                if (delay != TimeSpan.Zero)
                {
                    return $"{name}{{{delay.TotalMilliseconds:F0}:{interval.TotalMilliseconds:F0}}}";
                }

                return $"{name}{{{interval.TotalMilliseconds:F0}}}";
            });

            if (Log.IsDebugEnabled)
            {
                Log.Debug(() => $"[{this}] Constructing timer");
            }

            this.interval = interval;
            isCatchUp = catchUp;
            // An infinite period makes the timer one-shot: it first fires after delay and then
            // only when the callback re-arms it.
            timer = new Timer(TimerCallback, null, delay, TimeSpan.FromMilliseconds(-1));
            Disposable.Create(() =>
            {
                Log.Debug(() => $"[{this}] Disposing timer");

                lock (sync)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(() => $"[{this}] Timer disposable: {timer}");
                    }

                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
        }

        public string TimerName => timerName;

        private void TimerCallback(object state)
        {
            var sw = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(() => $"[{this}] Timer callback");
                }

                lock (sync)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug(() => $"[{this}] Timer callback called on disposed timer");
                        }

                        return;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(() => $"[{this}] Pausing timer before emitting data");
                    }

                    // Stops the timer while subscribers run, so the wait for the next tick starts
                    // only after emission.
                    timer.Change(-1, -1);
                }

                var ts = Stopwatch.GetTimestamp();

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(() => $"[{this}] Emitting data");
                }

                // Delivery goes through the synchronized subject, so observers run on the timer
                // thread while holding sync, and disposal waits for them.
                subject.OnNext(counter++);

                if (Log.IsDebugEnabled)
                {
                    Log.Debug(() => $"[{this}] Data emitted");
                }

                // Measures emission time; if an exception occurs before this line, sw stays zero
                // for the final log.
                sw = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - ts) / (float)Stopwatch.Frequency);

                lock (sync)
                {
                    // Checked again because disposal may have run while observers were handling
                    // the value.
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug(() => $"[{this}] Timer callback called on disposed timer");
                        }

                        return;
                    }

                    // With an interval of 1000 ms and emission taking 300 ms, catch-up waits 700
                    // ms; a 1200 ms emission clamps to 0 and fires at once. Without catch-up, it
                    // always waits 1000 ms.
                    var delta = TimeSpan.FromMilliseconds(isCatchUp ? Math.Max(0, interval.TotalMilliseconds - sw.TotalMilliseconds) : interval.TotalMilliseconds);
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug(() => $"[{this}] Resuming timer with delta: {delta}");
                    }

                    // A zero period keeps the timer one-shot, so the next callback re-arms it
                    // again.
                    timer.Change(delta, TimeSpan.Zero);
                }
            }
            catch (Exception e)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"[{this}] Failed to send update to subject - disposed?", e);
                }
                // Any failure, including one thrown by an observer, ends the subject with an
                // error, and the timer is not re-armed on this path.
                subject.OnError(e);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Guard, time: {sw.TotalMilliseconds:F0}ms");
                }
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Subscribing through Synchronize on the shared sync lock makes delivery to observers
            // mutually exclusive with pausing, resuming and disposing the timer.
            return subject.Synchronize(sync).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder str)
        {
            base.FormatToString(str);
            str.Append(name.Value);
        }
    }
}
