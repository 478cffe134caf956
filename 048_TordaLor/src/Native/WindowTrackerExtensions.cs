/*
 * Three IWindowTrackerMatcher implementations each turn a window handle into a yes/no decision:
 * accept every handle, accept handles passing IsOwnWindow, or additionally require the
 * WS_EX_LAYERED extended style.
 */
using PInvoke;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}

internal sealed class OwnWindowLayeredStyleMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // The ownership test runs first, so the extended styles are read only for handles that
        // pass it.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }
                
        return windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // The handle is never inspected.
        return true;
    }
}
