/*
 * Blocks the calling thread for an interval, returning early without throwing if the token is
 * cancelled.
 */
using KellermanSoftware.CompareNetObjects.TypeComparers;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using System;
using System.Numerics;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan interval, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(interval);
    }
    public void Sleep(Double interval, CancellationToken cancellationToken = default)
    {
        // The number is taken as milliseconds and truncated, so 1500.9 waits 1500 ms.
        cancellationToken.WaitHandle.WaitOne((Int32)interval);
    }
}
