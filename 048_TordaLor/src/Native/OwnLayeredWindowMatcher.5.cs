/*
 * Accepts a handle only when IsOwnWindow reports true for it and its extended styles include
 * WS_EX_LAYERED.
 */
using TordaLor.Scaffolding;

using PInvoke;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // Handles failing the IsOwnWindow check are rejected before their extended styles are
            // read.
            if (!windowHandle.IsOwnWindow())
            {
                return false;
            }
            
            return windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
