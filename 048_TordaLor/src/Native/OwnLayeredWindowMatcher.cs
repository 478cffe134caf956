/*
 * Matches a window only if IsOwnWindow holds and WS_EX_LAYERED is set.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        if (!window.IsOwnWindow())
        {
            return false;
        }

        // HasFlag ignores any other extended style bits.
        return window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
