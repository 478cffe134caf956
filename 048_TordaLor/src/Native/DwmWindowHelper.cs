/*
 * Three window-tracker matchers decide whether a handle qualifies: one accepts handles whose
 * IsOwnWindow is true, one also requires the WS_EX_LAYERED extended style, and one accepts every
 * handle.
 */
using System.Reactive.Disposables;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Handles that are not own windows return false here, so their extended styles are never
        // read.
        if ((!windowHandle.IsOwnWindow() ? 0 : 1) == 0)
            return false;
        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
