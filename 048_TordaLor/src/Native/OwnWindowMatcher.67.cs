/*
 * Three IWindowTrackerMatcher predicates: one accepts windows whose IsOwnWindow holds, one also
 * requires the layered extended style, and one accepts every window.
 */
using PInvoke;
using TordaLor.Scaffolding;
using System.Reactive.Linq;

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
        // The && short-circuits, so WindowStylesEx is read only for windows IsOwnWindow accepts;
        // HasFlag checks the WS_EX_LAYERED bit alone, whatever other extended styles are set.
        return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
