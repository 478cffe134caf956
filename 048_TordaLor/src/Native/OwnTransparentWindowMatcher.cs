/*
 * Window tracker filter accepting handles that pass IsOwnWindow and also carry the layered
 * extended window style.
 */
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class OwnTransparentWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        // Masking keeps the WS_EX_LAYERED bit whatever other extended styles are set; the style
        // check runs only after IsOwnWindow succeeds.
        return handle.IsOwnWindow() && (handle.WindowStylesEx & WindowStylesEx.WS_EX_LAYERED) == WindowStylesEx.WS_EX_LAYERED;
    }
}
