/*
 * Accepts a window handle only when IsOwnWindow reports true and its extended styles include
 * WS_EX_LAYERED.
 */
using PInvoke;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{    
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // The result of IsOwnWindow becomes 1 or 0, and zero returns false before any styles are
        // read.
        var hasOwner = windowHandle.IsOwnWindow() ? 1 : 0;
        if (hasOwner == 0)
        {
            return false;
        }

        // Own windows without the layered extended style are rejected.
        return windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}
