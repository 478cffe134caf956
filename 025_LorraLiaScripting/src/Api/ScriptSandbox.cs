/*
 * Basic script sandbox whose sleeps wait on its cancellation token through WaitOrThrow.
 * Millisecond delays that are zero, negative, NaN or infinite return at once, so those calls never
 * observe the token. args starts as a shared empty array, and WhenDisposed completes immediately
 * without emitting.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using TordaLor.Scaffolding;

namespace LorraLia.Scripting.Api;

public class ScriptSandbox : DisposableReactiveObject, IScriptSandbox
{
    public static readonly string[] EmptyArgs = Array.Empty<string>();

    public CancellationToken cancellationToken { get; set; }

    public string[] args { get; set; } = EmptyArgs;

    public void Sleep(TimeSpan delay)
    {
        cancellationToken.WaitOrThrow(delay);
    }

    public void Sleep(int delayMs)
    {
        if (delayMs <= 0)
        {
            return;
        }

        Sleep(TimeSpan.FromMilliseconds(delayMs));
    }

    public void Sleep(double delayMs)
    {
        if (double.IsNaN(delayMs) || double.IsInfinity(delayMs) || delayMs <= 0)
        {
            return;
        }

        Sleep(TimeSpan.FromMilliseconds(delayMs));
    }

    public IObservable<Unit> WhenDisposed { get; } = Observable.Empty<Unit>();

    /// <summary>
    /// Picks a delay in [min, max) and passes it to the double overload: with 100 and 300 and a
    /// random 0.5, it sleeps 200 ms.
    /// </summary>
    public void Sleep(double minDelayMs, double maxDelayMs)
    {
        Sleep(minDelayMs + Random.Shared.NextDouble() * (maxDelayMs - minDelayMs));
    }
}
