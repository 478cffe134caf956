/*
 * Supplies window-tracker matchers: one accepts handles reporting IsOwnWindow, one also requires
 * the WS_EX_LAYERED extended style, and one accepts every handle.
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
        // Checking ownership first means the extended styles of windows that are not our own are
        // never read.
        if (windowHandle.IsOwnWindow() == false)
        {
            return false;
        }

        return windowHandle.WindowStylesEx
            .HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
