/*
 * Matches window handles that are own windows and also carry the layered extended style.
 */
using PInvoke;
using TordaLor.Logging;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Short-circuiting skips reading the extended styles of windows that are not own.
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
