/*
 * Three window predicates: one accepts handles whose IsOwnWindow check holds, one also requires
 * the WS_EX_LAYERED extended style, and one accepts every handle.
 */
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
        // Because && short-circuits, WindowStylesEx is only read when IsOwnWindow is true.
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
internal sealed class AlwaysMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
