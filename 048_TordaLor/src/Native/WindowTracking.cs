/*
 * Three matchers decide whether a window handle qualifies: one accepts handles where IsOwnWindow
 * is true, one additionally requires the layered extended style, and one accepts every handle.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowInfo)
    {
        return windowInfo.IsOwnWindow();
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowInfo)
    {
        if (!windowInfo.IsOwnWindow())
        {
            return false;
        }

        // Other extended style bits do not affect the result.
        return windowInfo.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowInfo)
    {
        // The handle is never inspected.
        return true;
    }
}
