/*
 * Three window matchers: one accepts windows that IsOwnWindow accepts, one also requires the
 * WS_EX_LAYERED extended style, and one accepts every window.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return WindowHandleExtensions.IsOwnWindow(window);
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // The ownership check runs first, so a window that is not our own is rejected without
        // reading its extended styles.
        if (!WindowHandleExtensions.IsOwnWindow(window))
        {
            return false;
        }

        return window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
