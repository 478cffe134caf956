/*
 * Publishes an increasing tick count to subscribers from a one-shot System.Threading.Timer that is
 * rearmed after each tick, so one tick finishes before the next is scheduled. Each tick stops the
 * timer, pushes the counter through the subject, and then rearms the timer for the interval,
 * optionally shortened by the time subscribers took. The shared lock guards the timer field and
 * also serializes observer callbacks. Disposal nulls the timer under that lock, so a tick in
 * progress stops without rearming.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using JetBrains.Annotations;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class ObservableTimer : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(ObservableTimer).PrepareLogger();
        private readonly TimeSpan once;
        private readonly bool subtractTimePassed;
        private readonly ISubject<long> subject = new Subject<long>();
        private readonly object locker = new();
        private readonly Lazy<string> toStringBehaviour;
        private long counter;
        [CanBeNull] private Timer timer;
        private readonly string timerName;

        public ObservableTimer([NotNull] string timerName, TimeSpan due, TimeSpan once, bool subtractTimePassed)
        {
            this.once = once;
            this.subtractTimePassed = subtractTimePassed;
            // Takes the same lock as TimerTick, so a later tick sees a null timer and returns
            // instead of calling Change on a disposed timer.
            Disposable.Create(() =>
            {
                lock (locker)
                {
                    if (timer == null)
                    {
                        return;
                    }

                    timer.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);

            this.timerName = timerName;
            toStringBehaviour = new Lazy<string>(() =>
            {
                var timerName = string.IsNullOrEmpty(this.timerName) ? this.timerName : $"Unnamed timer #{this.timerName}";
                return due == TimeSpan.Zero
                    ? $"{timerName} <{once.TotalMilliseconds:F0}ms>"
                    : $"{timerName} <{due.TotalMilliseconds:F0}ms, {once.TotalMilliseconds:F0}ms>";
            });
            
            // A period of -1 ms turns off periodic firing, so each later tick is scheduled
            // explicitly by TimerTick.
            timer = new Timer(TimerTick, null, due, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName => timerName;

        private void TimerTick(object state)
        {
            var timePassed = TimeSpan.Zero;
            try
            {
                lock (locker)
                {
                    if (timer == null)
                    {
                        return;
                    }

                    timer.Change(-1, -1);
                }
                
                var ts = Stopwatch.GetTimestamp();

                // Subscriptions go through Synchronize(locker), so observers run while holding the
                // timer lock.
                subject.OnNext(counter++);

                timePassed = TimeSpan.FromSeconds(((float)(Stopwatch.GetTimestamp() - ts) / Stopwatch.Frequency));
                lock (locker)
                {
                    if (timer == null)
                    {
                        return;
                    }
                    
                    // Example: with a 1000 ms interval and subscribers taking 300 ms, the next
                    // tick comes in 700 ms. If they take 1200 ms, Math.Max clamps the delay to 0.
                    var nextTimerTickIn = TimeSpan.FromMilliseconds(subtractTimePassed ? Math.Max(0, once.TotalMilliseconds - timePassed.TotalMilliseconds) : once.TotalMilliseconds);
                    timer.Change(nextTimerTickIn, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                // The subject ends with an error, and the timer stays stopped.
                subject.OnError(ex);
            }
        }
        
        public IDisposable Subscribe(IObserver<long> observer)
        {
            return subject.Synchronize(locker).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(toStringBehaviour.Value);
        }
    }
}
