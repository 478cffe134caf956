/*
 * Matches a window only when it passes the own-window check and its extended styles include the
 * layered bit; other style bits are ignored.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            if (!windowHandle.IsOwnWindow())
            {
                return false;
            }
            
            return windowHandle.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
