/*
 * Blocks the calling thread for a duration, waking early without throwing once the token is
 * cancelled.
 */
using System;
using System.Threading;
using ReactiveUI;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan sleepFor, CancellationToken cancelSleep = default)
    {
        cancelSleep.WaitHandle.WaitOne(sleepFor);
    }

    public void Sleep(double sleepForMs, CancellationToken cancelSleep = default)
    {
        if (sleepForMs <= 0)
        {
            cancelSleep.WaitHandle.WaitOne(0);
            return;
        }

        // Rounds up with a floor of one, so 0.3 ms waits 1 and 2.1 waits 3. Values at or past
        // int.MaxValue clamp to it.
        var windowsTimerMsLimit = sleepForMs >= int.MaxValue
            ? int.MaxValue
            : Math.Max(1, (int) Math.Ceiling(sleepForMs));
        cancelSleep.WaitHandle.WaitOne(windowsTimerMsLimit);
    }
}
