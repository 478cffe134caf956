/*
 * Three IWindowTrackerMatcher implementations: one accepts windows whose IsOwnWindow is true, one
 * also requires the layered extended style, and one accepts every window.
 */
using PInvoke;
using static PInvoke.User32;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Services;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return window.IsOwnWindow();
        }
    }

    internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Non-own windows are rejected first, so extended styles are read only for windows
            // that pass.
            if (!window.IsOwnWindow())
            {
                return false;
            }
            return window.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
        }
    }

    internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return true;
        }
    }
}
