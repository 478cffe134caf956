/*
 * Three window-tracker predicates: one accepts windows that report being our own, one further
 * requires the layered extended style, and one accepts every handle.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return handle.IsOwnWindow();
    }
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        // The ownership test runs first, so extended styles are read only for our own windows.
        if (!handle.IsOwnWindow())
        {
            return false;
        }

        // HasFlag is true whenever the layered bit is set, whatever other extended style bits
        // accompany it.
        return handle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return true;
    }
}
