/*
 * Three tracker matchers: one accepts windows for which IsOwnWindow is true, one also requires the
 * WS_EX_LAYERED extended style, and one accepts every window.
 */
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.Services;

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
        var isOwnWindow = windowHandle.IsOwnWindow();
        // The own-window check runs first, so extended styles are read only for own windows.
        if (!isOwnWindow)
        {
            return false;
        }
            
        // HasFlag passes as long as WS_EX_LAYERED is set, whatever other extended styles the
        // window has.
        var isOwnLayered = windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        return isOwnLayered;
    }
}


internal sealed class AlwaysMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
