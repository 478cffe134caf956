/*
 * Accepts a window only when IsOwnWindow holds and its extended styles carry WS_EX_LAYERED.
 */
using PInvoke;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class OwnWindowLayeredStyleMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // Checked first, so other windows' styles are never read.
            if (!windowHandle.IsOwnWindow())
            {
                return false;
            }

            return windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
