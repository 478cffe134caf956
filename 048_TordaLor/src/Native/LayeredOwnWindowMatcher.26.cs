/*
 * Window tracker matcher accepting own windows whose extended styles include WS_EX_LAYERED.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle handle)
        {
            // Extended styles are read only after IsOwnWindow passes.
            return handle.IsOwnWindow() && handle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
}
