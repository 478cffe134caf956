/*
 * Accepts a window handle only when IsOwnWindow is true and its extended styles include
 * WS_EX_LAYERED.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
