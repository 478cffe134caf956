/*
 * Three window filters: one accepts the process's own windows, one accepts only those that also
 * carry the layered extended style, and one accepts every window.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle x)
    {
        return x.IsOwnWindow();
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle x)
    {
        // The extended style is read only for owned windows, because && stops at the first false.
        return x.IsOwnWindow() && x.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle x)
    {
        return true;
    }
}
