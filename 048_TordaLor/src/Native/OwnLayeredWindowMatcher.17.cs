/*
 * Matches a window only when IsOwnWindow is true and its extended styles include WS_EX_LAYERED.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // Style flags are read only after ownership passes.
            if (!windowHandle.IsOwnWindow())
            {
                return false;
            }

            return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
