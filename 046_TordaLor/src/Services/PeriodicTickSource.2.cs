/*
 * Emits a counter starting at 0 to subscribers from a thread-pool timer that is rearmed only after
 * each notification finishes, so ticks never overlap. OnTick pauses the timer under operationSync,
 * publishes through the subject, then schedules a single next shot. OnDispose takes the same lock
 * to dispose the timer and null it, and both lock sections of OnTick check for that null.
 */
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class PeriodicTickSource : DisposableReactiveObject, IObservable<long>
    {
        private readonly static IFluentLog Log = typeof(PeriodicTickSource).PrepareLogger();
        
        private readonly TimeSpan timerInterval;
        private readonly bool compensateExecutionTime;
        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object operationSync = new();
        private readonly Lazy<string> formattedToString;
        private long operationCount;

        private System.Threading.Timer? timer;
        private readonly string timerName;

        public PeriodicTickSource(
            string timerName, 
            TimeSpan initialDueTime, 
            TimeSpan timerInterval,
            bool compensateExecutionTime)
        {
            // Built lazily, so the text is formed on first use. An empty name is left bare and any
            // other name is prefixed with a bar: a name of poll, a zero due time and a 250 ms
            // interval give (|poll)-[250.0ms].
            this.formattedToString = new Lazy<string>(() =>
            {
                var name = string.IsNullOrEmpty(timerName) ? timerName : $"|{timerName}";
                return initialDueTime == TimeSpan.Zero
                    ? $"({name})-[{timerInterval.TotalMilliseconds:F1}ms]"
                    : $"({name})-[{initialDueTime.TotalMilliseconds:F1}ms, {timerInterval.TotalMilliseconds:F1}ms]";
            });
            
            this.timerName = timerName;
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] Creating new periodic timer");
            
            this.timerInterval = timerInterval;
            Disposable.Create(OnDispose).AddTo(Anchors);
            this.compensateExecutionTime = compensateExecutionTime;
            // Created last, so a first callback that fires at once sees every field set. The
            // infinite period makes it fire once, and OnTick rearms it.
            timer = new System.Threading.Timer(OnTick, null, initialDueTime, TimeSpan.FromMilliseconds(-1d));
        }

        public string TimerName => timerName;

        private void OnTick(object? state)
        {
            var sw = TimeSpan.Zero;
            try
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] OnTick()");
                lock (operationSync)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] OnTick(): skipping since the timer is null");
                        return;
                    }
                    
                    if (Log.IsDebugEnabled) Log.Debug($"[{this}] OnTick(): putting the timer on hold");

                    // Suspends the timer while observers run, so a slow handler cannot cause
                    // overlapping callbacks.
                    timer.Change(-1, -1);
                }
                
                var timestampStart = Stopwatch.GetTimestamp();

                if (Log.IsDebugEnabled) Log.Debug($"[{this}] OnTick(): sending notification");
                subject.OnNext(operationCount++);
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] OnTick(): notification sent");
                // Handler time in seconds, computed from Stopwatch ticks. It feeds the
                // compensation below and the completion log.
                sw = TimeSpan.FromSeconds((float)(Stopwatch.GetTimestamp() - timestampStart) / Stopwatch.Frequency);

                lock (operationSync)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled) Log.Debug($"[{this}] OnTick(): skipping since the timer is null");
                        return;
                    }

                    // With compensation on, the handler time is subtracted from the interval and
                    // clamped at zero. With a 1000 ms interval, a 300 ms handler gives 700 ms, and
                    // a 1200 ms handler gives 0, which fires at once.
                    var scheduleNext = TimeSpan.FromMilliseconds(
                        compensateExecutionTime
                            ? Math.Max(0, timerInterval.TotalMilliseconds - sw.TotalMilliseconds)
                            : timerInterval.TotalMilliseconds);
                    if (Log.IsDebugEnabled)
                        Log.Debug($"[{this}] OnTick(): changing timer settings to due in: {scheduleNext}");
                    // A zero period keeps the timer one-shot, so each tick is armed by the one
                    // before it.
                    timer.Change(scheduleNext, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled) Log.Warn($"[{this}] OnTick() exception", ex);
                // An exception reaches subscribers as OnError, and the timer is not rearmed, so no
                // further ticks follow.
                subject.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled) Log.Debug($"[{this}] OnTick() completed, duration {sw.TotalMilliseconds:F1}ms");
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Delivery to each observer is locked on operationSync, the same gate OnDispose takes,
            // so disposal waits for a notification already in progress.
            return subject.Synchronize(operationSync).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(formattedToString.Value);
        }

        private void OnDispose()
        {
            if (Log.IsDebugEnabled) Log.Debug($"[{this}] OnDispose, timer: {timer}");
            lock (operationSync)
            {
                var toDispose = timer;
                if (toDispose == null)
                {
                    return;
                }
                toDispose.Dispose();
                timer = null;
            }
        }
    }
}
