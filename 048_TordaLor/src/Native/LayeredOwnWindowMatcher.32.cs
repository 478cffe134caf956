/*
 * Matches a window only when IsOwnWindow is true and its extended styles include WS_EX_LAYERED.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
