/*
 * Two tracker matchers: one accepts windows where IsOwnWindow holds, and the other also requires
 * the WS_EX_LAYERED extended style.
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
        // Ownership is checked first, so extended styles are read only for own windows.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }

        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
