/*
 * Three window-tracker matchers: one accepts windows for which IsOwnWindow is true, one also
 * requires the layered extended style, and one accepts every window.
 */
using PInvoke;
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
        // The ownership test runs first, so the extended styles are read only for own windows.
        if (!window.IsOwnWindow())
        {
            return false;
        }

        return window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // Matches unconditionally, whatever handle is passed.
        return true;
    }
}
