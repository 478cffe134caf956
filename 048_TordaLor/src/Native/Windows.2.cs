/*
 * Supplies three window-tracker matchers: one accepts handles reporting IsOwnWindow, one also
 * requires the WS_EX_LAYERED extended style, and one accepts every handle.
 */
using PInvoke;
using TordaLor.Native.Scaffolding;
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
        // Ownership is tested first, so extended styles are read only for own windows.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }
        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // No property of the handle is read.
        return true;
    }
}
