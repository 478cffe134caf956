/*
 * Three window predicates implementing IWindowTrackerMatcher: one accepts windows for which
 * IsOwnWindow is true, one additionally requires the WS_EX_LAYERED extended style, and one accepts
 * every window.
 */
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return window.IsOwnWindow();
    }
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // Ownership is checked first, so extended styles are only read for windows that pass
        // IsOwnWindow.
        if (!window.IsOwnWindow())
        {
            return false;
        }
        return window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
