/*
 * Window-tracking predicates that accept windows where IsOwnWindow holds, only those of them with
 * the layered extended style, or every handle.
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

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Ownership is checked first, so the extended style flags are read only for own windows.
        if (!windowHandle.IsOwnWindow()) return false;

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
