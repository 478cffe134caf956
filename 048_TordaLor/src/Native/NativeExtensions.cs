/*
 * Two window-tracker matchers: one accepts any window for which IsOwnWindow is true, the other
 * also requires the WS_EX_LAYERED extended style.
 */
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return windowHandle.IsOwnWindow();
        }
    }

    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // Ownership is checked first, so extended styles are only read for windows that pass
            // it.
            if (!windowHandle.IsOwnWindow())
            {
                return false;
            }

            return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
