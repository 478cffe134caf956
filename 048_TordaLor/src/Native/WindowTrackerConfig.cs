/*
 * Supplies three window-tracker matchers: one accepts windows that IsOwnWindow reports as our own,
 * one also requires the layered extended style, and one accepts every handle.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        var isOwnWindow = windowHandle.IsOwnWindow() ? 1 : 0;
        // Checking ownership first means the extended styles are only read for our own windows.
        if (isOwnWindow == 0)
        {
            return false;
        }

        // HasFlag is true when the layered bit is set, even if other extended style bits are also
        // set.
        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Never inspects the handle.
        return true;
    }
}
