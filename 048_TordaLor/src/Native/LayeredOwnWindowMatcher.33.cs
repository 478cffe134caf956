/*
 * Window matcher that accepts a handle only when IsOwnWindow is true and it has the layered
 * extended style.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle poeWindowHandle)
    {
        // With &&, the extended styles are read only after IsOwnWindow passes.
        return
            poeWindowHandle.IsOwnWindow() &&
            poeWindowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
