/*
 * Window tracker matcher that accepts a handle only when IsOwnWindow is true and its extended
 * styles include WS_EX_LAYERED.
 */
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class FindOwnWindow2 : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
