/*
 * Matches handles that pass IsOwnWindow and also carry the WS_EX_LAYERED extended style.
 */
using PInvoke;
using TordaLor.Scaffolding;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        // The && skips reading WindowStylesEx when IsOwnWindow is false.
        return handle.IsOwnWindow()
            && handle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
