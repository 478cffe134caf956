/*
 * Supplies three window matchers: own windows, own windows that are also layered, and any window
 * at all.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle wnd) => wnd.IsOwnWindow();
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle wnd)
    {
        // Both conditions must hold; extended style bits other than the layered flag do not affect
        // the result.
        return wnd.IsOwnWindow()
               && wnd.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle wnd) => true;
}
