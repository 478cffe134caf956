/*
 * Recognizes windows owned by this process that are layered.
 */
using PInvoke;
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            // Short-circuit: style flags are read only for own windows.
            return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
