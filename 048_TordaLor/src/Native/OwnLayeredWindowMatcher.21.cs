/*
 * Accepts a window only when IsOwnWindow is true and its extended styles include WS_EX_LAYERED.
 */
using System;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // Because && short-circuits, the extended styles are read only for windows that pass the
        // IsOwnWindow check.
        return Convert.ToInt32(window.IsOwnWindow())
            != 0
            && window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
