/*
 * Matches windows that pass IsOwnWindow and also carry the WS_EX_LAYERED extended style.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // Styles are only read once ownership passes.
            if (!windowHandle.IsOwnWindow())
            {
                return false;
            }

            return windowHandle.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
