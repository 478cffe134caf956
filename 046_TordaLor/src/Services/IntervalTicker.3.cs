/*
 * Emits an increasing counter to subscribers on a schedule driven by a one-shot
 * System.Threading.Timer that is re-armed after each tick. HandleTick pauses the timer, pushes the
 * next value through a Subject outside the lock, then re-arms the timer for the period, optionally
 * shortened by the time subscribers took. The gate object is shared by tick handling, disposal and
 * the synchronized subscriber pipeline. A subscriber exception ends the sequence with OnError and
 * leaves the timer paused.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Channels;
using Microsoft.Extensions.Hosting;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services
{
    internal sealed class IntervalTicker : DisposableReactiveObject, IObservable<long>
    {
        private static readonly IFluentLog Log = typeof(IntervalTicker).PrepareLogger();

        private readonly TimeSpan period;

        private readonly bool smartDelay;

        private readonly ISubject<long> sink = new Subject<long>();

        private readonly object gate = new object();

        private readonly Lazy<string> description;

        private long counter;

        private Timer timer;

        private readonly string timerName;

        public IntervalTicker(string name, TimeSpan delay, TimeSpan speed, bool smartDelay)
        {
            timerName = name;
            // Built lazily, so the text is only formatted when the ticker is first rendered as a
            // string, as in log messages; the delay part is left out when delay is zero.
            description = new Lazy<string>(
                () =>
                {
                    var uniqueName = string.IsNullOrEmpty(name)
                        ? name
                        : $"Empty string \"{name}\" was replaced with service name";

                    return delay == TimeSpan.Zero
                        ? $"[{uniqueName}] Speed: {speed.TotalMilliseconds}ms"
                        : $"[{uniqueName}] Delay: {delay.TotalMilliseconds}ms, Speed: {speed.TotalMilliseconds}ms";
                });
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"Constructing service {this}");
            }

            // Registered with Anchors, so disposing the ticker disposes the timer and nulls it
            // under the gate; HandleTick checks for null under the same lock and stops.
            Disposable.Create(() =>
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Disposing timer");
                }

                lock (gate)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Disposing timer, timer: {timer}");
                    }

                    timer?.Dispose();
                    timer = null;
                }
            }).AddTo(Anchors);
            period = speed;
            this.smartDelay = smartDelay;

            // A period of -1 ms makes the timer one-shot: it fires once after delay and HandleTick
            // re-arms it, so ticks never overlap.
            timer = new Timer(HandleTick, null, delay, TimeSpan.FromMilliseconds(-1));
        }

        public string TimerName => timerName;

        private void HandleTick(object state)
        {
            var elapsed = TimeSpan.Zero;
            long startTicks;
            try
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Timer changed");
                }

                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Detected disposed timer, aborting execution");
                        }

                        return;
                    }

                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Pausing database cleanup timer...");
                    }

                    // Pauses the timer while subscribers run; if a subscriber throws, control
                    // jumps to catch before re-arming, so no further ticks fire.
                    timer.Change(-1, -1);
                }

                startTicks = Stopwatch.GetTimestamp();
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Sending next element into processor...");
                }

                // Only one tick runs at a time and counter changes only here, so values go 0, 1, 2
                // without gaps.
                sink.OnNext(counter++);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Sent next element into processor");
                }

                elapsed = TimeSpan.FromSeconds((float) (Stopwatch.GetTimestamp() - startTicks) / (float) Stopwatch.Frequency);
                lock (gate)
                {
                    if (timer == null)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"[{this}] Detected disposed timer, aborting execution");
                        }

                        return;
                    }

                    // With smartDelay the subscriber time is subtracted from the period: period
                    // 1000 ms and elapsed 300 ms gives 700 ms, while elapsed 1500 ms clamps to 0
                    // and fires at once.
                    var smartDelayNow = smartDelay
                        ? TimeSpan.FromMilliseconds(Math.Max(0, period.TotalMilliseconds - elapsed.TotalMilliseconds))
                        : period;
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"[{this}] Sheduling next execution in {smartDelayNow}");
                    }

                    // A zero period keeps the timer one-shot, so the next tick again comes from
                    // this re-arm.
                    timer.Change(smartDelayNow, TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                if (Log.IsWarnEnabled)
                {
                    Log.Warn($"[{this}] Caught exception at subscriber", ex);
                }

                // OnError terminates the Subject, so later subscribers receive only the error.
                sink.OnError(ex);
            }
            finally
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"[{this}] Elapsed time: {elapsed.TotalMilliseconds:F01}ms");
                }
            }
        }

        public IDisposable Subscribe(IObserver<long> observer)
        {
            // Synchronize with the shared gate holds that lock during each observer call, so
            // disposal waits for a notification in progress to finish.
            return sink.Synchronize(gate).Subscribe(observer);
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(description.Value);
        }
    }
}
