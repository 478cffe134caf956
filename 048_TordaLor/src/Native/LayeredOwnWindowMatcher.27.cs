/*
 * Matches only handles that pass IsOwnWindow and whose extended styles include WS_EX_LAYERED.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Extended styles are read only after the ownership check passes.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }

        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
