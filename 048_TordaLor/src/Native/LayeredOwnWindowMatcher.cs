/*
 * Accepts a window only when IsOwnWindow holds and its extended styles include WS_EX_LAYERED.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Windows that fail IsOwnWindow are rejected before their styles are read.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }

        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
