/*
 * Matcher requiring both IsOwnWindow and the WS_EX_LAYERED extended style.
 */
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // Styles are read only when IsOwnWindow passes.
        return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}
