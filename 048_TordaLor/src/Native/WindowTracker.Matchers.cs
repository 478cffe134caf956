/*
 * Three IWindowTrackerMatcher predicates filter window handles: one accepts handles whose
 * IsOwnWindow is true, one accepts only those that also carry WS_EX_LAYERED, and one accepts every
 * handle.
 */
using TordaLor.Scaffolding;
using PInvoke;
using static PInvoke.User32;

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
        // The && short-circuits, so WindowStylesEx is read only for handles that already pass
        // IsOwnWindow.
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
