/*
 * Matches a window handle only when IsOwnWindow holds and its extended styles include
 * WS_EX_LAYERED.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native
{
    internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // Short-circuits, so extended styles are read only for handles that pass IsOwnWindow.
            var result = windowHandle.IsOwnWindow()
                       && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
            return result;
        }
    }
}
