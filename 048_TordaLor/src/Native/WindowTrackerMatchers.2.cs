/*
 * Three window matchers: one accepts windows that IsOwnWindow reports, one also requires the
 * layered extended style, and one accepts every handle.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;


internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return handle.IsOwnWindow();
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        // The ownership test runs first, so extended styles are read only for own windows.
        if (!handle.IsOwnWindow())
        {
            return false;
        }

        // HasFlag ignores any other extended style bits that are set.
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
