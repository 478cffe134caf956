using System;
using System.Reactive.Linq;
using TordaLor.Services;

namespace TordaLor;

public static class Observables
{
    /// <summary>
    /// Ticks every period on a timer that is rearmed only after subscribers have handled the
    /// previous tick, so handlers never overlap and a slow handler delays the next tick.
    /// </summary>
    public static IObservable<long> BlockingTimer(this TimeSpan period, string timerName = null, bool? detectBackwardTimeJump = null)
    {
        return Observable.Using(() => new TimerObservable(timerName, period, period, keepDuration: true), timer => timer);
    }
}
