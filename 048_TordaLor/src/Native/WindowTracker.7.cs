/*
 * Three IWindowTrackerMatcher implementations each decide IsMatch for one window handle: one
 * accepts handles for which IsOwnWindow holds, one also requires the WS_EX_LAYERED extended style,
 * and one accepts every handle.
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
        // The && short-circuits, so WindowStylesEx is read only for handles that IsOwnWindow
        // already accepted.
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
