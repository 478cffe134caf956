/*
 * Three IWindowTrackerMatcher implementations each judge a single window handle: one matches
 * windows reporting IsOwnWindow, one narrows that to own windows with the layered extended style,
 * and one matches every window.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DynamicData;
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.Services;
using ReactiveUI;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class ExcludeOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return window.IsOwnWindow();
    }
}

internal sealed class ExcludeOwnWindowsExceptOverlayMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // Other windows return false before the style is read, so both checks must pass.
        if (!window.IsOwnWindow())
        {
            return false;
        }
        return window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class DefaultWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // The handle is never inspected.
        return true;
    }
}
