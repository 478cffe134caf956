/*
 * Matches windows for which IsOwnWindow holds and whose extended styles include the layered flag.
 */
using PInvoke;
using TordaLor.Scaffolding;
using WindowsHook;

namespace TordaLor.Native
{
    internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Other windows are rejected before their extended styles are read.
            if (!window.IsOwnWindow())
            {
                return false;
            }
            return window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
