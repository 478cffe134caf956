/*
 * Accepts a window only when IsOwnWindow holds and its extended style is layered.
 */
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle w)
    {
        // Masking ignores any other extended style bits that are set.
        return w.IsOwnWindow() && (User32.WindowStylesEx.WS_EX_LAYERED & w.WindowStylesEx) == User32.WindowStylesEx.WS_EX_LAYERED;
    }
}
