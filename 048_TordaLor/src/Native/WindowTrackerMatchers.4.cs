/*
 * Three window matchers: one accepts handles passing IsOwnWindow, one also requires the layered
 * extended style, and one accepts every handle.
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
    public bool IsMatch(IWindowHandle matchedHandle)
    {
        // A handle failing IsOwnWindow is rejected before its extended styles are read, even if it
        // is layered.
        if (!matchedHandle.IsOwnWindow())
        {
            return false;
        }

        return matchedHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class MatchAllMatcher : IWindowTrackerMatcher
{
    /// <inheritdoc />
    public bool IsMatch(IWindowHandle matchedHandle)
    {
        return true;
    }
}
