/*
 * Three predicates decide whether a window handle matches: the first accepts handles for which
 * IsOwnWindow holds, the second also requires the layered extended style, and the third accepts
 * every handle.
 */
using TordaLor.Native.Services;
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        var shouldFilterCurrentProcess = windowHandle.IsOwnWindow();

        return shouldFilterCurrentProcess;
    }
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        var shouldFilterCurrentProcess = windowHandle.IsOwnWindow();
        // The extended styles are read only once IsOwnWindow has passed.
        if (!shouldFilterCurrentProcess)
        {
            return false;
        }

        // HasFlag is true whenever the WS_EX_LAYERED bit is set, whatever other extended styles
        // are present.
        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
