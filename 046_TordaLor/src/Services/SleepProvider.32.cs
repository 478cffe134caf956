/*
 * Blocks the calling thread for a set time and returns early if the token is cancelled; the
 * millisecond overload truncates, so 2.9 waits 2 ms.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using KellermanSoftware.CompareNetObjects.TypeComparers;
using System.Numerics;
using System.Threading;

namespace TordaLor.Services;

internal sealed class SleepProvider : ISleepProvider
{
    public void Sleep(TimeSpan timeout, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne(timeout);
    }

    public void Sleep(double timeoutMs, CancellationToken cancellationToken = default)
    {
        cancellationToken.WaitHandle.WaitOne((int)timeoutMs);
    }
}
