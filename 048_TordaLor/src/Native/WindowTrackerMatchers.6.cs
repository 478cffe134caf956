/*
 * Three predicates decide which window handles a tracker accepts: windows the handle reports as
 * its own, own windows that are also layered, or every handle.
 */
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hWnd)
    {
        return hWnd.IsOwnWindow();
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hWnd)
    {
        // The extended-style flags are read only after IsOwnWindow returns true, because &&
        // short-circuits.
        return hWnd.IsOwnWindow() && hWnd.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hWnd)
    {
        // No handle is rejected.
        return true;
    }
}
