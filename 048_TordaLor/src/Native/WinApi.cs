/*
 * Three IWindowTrackerMatcher predicates that decide which window handles a tracker accepts:
 * windows the process owns, owned windows with the layered extended style, or every window.
 */
using Microsoft.Win32;
using PInvoke;
using TordaLor.Scaffolding;
using User32 = PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return window.IsOwnWindow();
        }
    }

    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Because && short-circuits, WindowStylesEx is read only for windows that pass
            // IsOwnWindow.
            return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }

    internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Ignores the handle and matches unconditionally.
            return true;
        }
    }
}
