/*
 * Publishes an increasing counter to subscribers from a one-shot timer that the handler re-arms
 * after each tick, so ticks never overlap. The constructor arms the timer for firstDelay.
 * UpdateTimer disarms the timer under the lock, notifies listeners, then re-arms it with delay, or
 * with delay minus the listeners' time when dynamicDelay is set. Disposal nulls the timer under
 * the same lock, and both lock sections in the handler check for that, so a tick in flight ends
 * without re-arming. An exception in a tick goes to subscribers as OnError, and the timer, already
 * disarmed, is not re-armed.
 */
using System;
using System.Diagnostics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Services;

internal sealed class TimerObservable : DisposableReactiveObject, IObservable<long>
{
    private static readonly IFluentLog Log = typeof(TimerObservable).PrepareLogger();

    private readonly TimeSpan delay;
    private readonly bool dynamicDelay;
    private readonly ISubject<long> subject = new Subject<long>();
    private readonly object synchronize = new();
    private readonly Lazy<string> formattedStringFactory;

    private long eventIndex;
    private Timer timer;

    public TimerObservable(string timerName, TimeSpan firstDelay, TimeSpan delay, bool dynamicDelay)
    {
        TimerName = timerName;

        // The description is built once on first use and captures firstDelay, which is not stored
        // in a field.
        formattedStringFactory = new Lazy<string>(DescribeForToString);

        if (Log.IsDebugEnabled)
        {
            Log.Debug($"{this} construct");
        }

        this.delay = delay;
        this.dynamicDelay = dynamicDelay;

        string DescribeForToString()
        {
            var name = TimerName;
            name = string.IsNullOrEmpty(name) ? name : $"{TimerName}";
            return firstDelay == TimeSpan.Zero
                ? $" <{name}, delay: {delay.TotalMilliseconds:F0}ms> "
                : $" <{name}, first delay: {firstDelay.TotalMilliseconds:F0}ms, delay: {delay.TotalMilliseconds:F0}ms> ";
        }

        // A period of -1 ms disables periodic firing, so each tick must re-arm the timer itself.
        timer = new(UpdateTimer, null, firstDelay, TimeSpan.FromMilliseconds(-1));

        // This cleanup takes the same lock as the handler, so nulling timer is how an in-flight
        // tick sees disposal.
        Disposable
            .Create(
                () =>
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} DISPOSING");
                    }

                    lock (synchronize)
                    {
                        if (Log.IsDebugEnabled)
                        {
                            Log.Debug($"{this} Disposing timer {timer}");
                        }

                        timer?.Dispose();
                        timer = null;
                    }
                }).AddTo(Anchors);
    }

    public string TimerName { get; }

    /// <summary>
    ///     Handling the timer events sequentially
    /// </summary>
    private void UpdateTimer(object state)
    {
        var operationDuration = TimeSpan.Zero;
        try
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Timer handler, disabling timer");
            }

            lock (synchronize)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} Timer handler, no timer, no work");
                    }

                    return;
                }

                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} Timer handler, updating timer");
                }

                // Disarming first keeps a slow listener from letting the next tick start while
                // this one is still running.
                timer.Change(-1, -1);
            }

            var handlerStartAt = Stopwatch.GetTimestamp();
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} Sending the event to listeners...");
            }

            // Indexes start at 0. OnNext runs outside the explicit lock, but subscribers from
            // Subscribe are gated on the same lock object.
            subject.OnNext(eventIndex++);

            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} All listeners had been notified");
            }

            // Stopwatch ticks divided by Frequency give elapsed seconds.
            operationDuration = TimeSpan.FromSeconds((Stopwatch.GetTimestamp() - handlerStartAt) / (float)Stopwatch.Frequency);

            lock (synchronize)
            {
                if (timer == null)
                {
                    if (Log.IsDebugEnabled)
                    {
                        Log.Debug($"{this} Disposed, exiting timer");
                    }

                    return;
                }

                // With a delay of 1000 ms and listeners taking 300 ms, the next delay is 700 ms.
                // If listeners take 1500 ms, the value is clamped to 0 and the timer fires at
                // once.
                var nextDelay = TimeSpan.FromMilliseconds(dynamicDelay ? Math.Max(0, (delay - operationDuration).TotalMilliseconds) : delay.TotalMilliseconds);
                if (Log.IsDebugEnabled)
                {
                    Log.Debug($"{this} Timer handler, updating timer with new nextDelay {nextDelay}");
                }

                // A zero period again means a single firing.
                timer.Change(nextDelay, TimeSpan.Zero);
            }
        }
        catch (Exception ex)
        {
            if (Log.IsWarnEnabled)
            {
                Log.Warn($"{this} Encountered error", ex);
            }

            subject.OnError(ex);
        }
        finally
        {
            if (Log.IsDebugEnabled)
            {
                Log.Debug($"{this} ended in {operationDuration.TotalMilliseconds:F2}ms");
            }
        }
    }

    public IDisposable Subscribe(IObserver<long> observer)
    {
        // Synchronize serializes observer calls on the timer's lock, so disposal waits for a
        // notification already in a listener.
        return subject.Synchronize(synchronize).Subscribe(observer);
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        base.FormatToString(builder);
        builder.Append(formattedStringFactory.Value);
    }
}
