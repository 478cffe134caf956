/*
 * Matches windows that pass IsOwnWindow and also carry the WS_EX_LAYERED extended style.
 */
using TordaLor.Native;
using TordaLor.Scaffolding;
using WindowStylesEx = PInvoke.User32.WindowStylesEx;

namespace TordaLor.Native
{
    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // The && short-circuits, so extended styles are read only for windows that pass
            // IsOwnWindow.
            return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
