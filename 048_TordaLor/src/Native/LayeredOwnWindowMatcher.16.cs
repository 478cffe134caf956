/*
 * Accepts a window only when IsOwnWindow returns true and its extended styles include
 * WS_EX_LAYERED.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Ownership is checked first, so extended styles are never read for other windows.
        if ((!windowHandle.IsOwnWindow() ? 0 : 1) == 0)
        {
            return false;
        }

        return windowHandle.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
