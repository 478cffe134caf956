/*
 * Matches tracked windows that pass IsOwnWindow and also carry the WS_EX_LAYERED extended style.
 */
using PInvoke;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // The cast lets HasFlag test the layered bit.
        return windowHandle.IsOwnWindow() && ((User32.WindowStylesEx)windowHandle.WindowStylesEx).HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
