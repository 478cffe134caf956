/*
 * Turns a caller-supplied predicate into a window filter. Any exception the predicate throws is
 * logged and counted as no match.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using System.Windows;
using Unity;
using Unity.Resolution;
using Guid = System.Guid;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Native;
using Point = System.Windows.Point;

namespace LorraLia.Shared.Services;

public sealed class LambdaWindowListFilter : IWindowListFilter
{
    private static readonly IFluentLog Log = typeof(LambdaWindowListFilter).PrepareLogger();
    /// <summary>
    /// Runs once per checked window and may throw; IsMatch catches that.
    /// </summary>
    private readonly Predicate<IWindowHandle> matchingFunc;

    public LambdaWindowListFilter(Predicate<IWindowHandle> matchingFunc)
    {
        this.matchingFunc = matchingFunc;
    }
    
    public bool IsMatch(IWindowHandle windowHandle)
    {
        try
        {
            return matchingFunc(windowHandle);
        }
        catch (Exception ex)
        {
            // The exception is logged as a warning and never reaches the caller, so a throwing
            // predicate only rejects that one window.
            Log.Warn($"Failed to check if {windowHandle} is matching current filter", ex);
            return false;
        }
    }
}
