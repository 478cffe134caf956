/*
 * Accepts a handle only when IsOwnWindow is true and its extended styles include WS_EX_LAYERED.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return handle.IsOwnWindow() && handle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
