/*
 * Provides three window filters: one accepts windows that IsOwnWindow reports as own, one also
 * requires the layered extended style, and one accepts everything.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle) => windowHandle.IsOwnWindow();
    }
    
    internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
    {
        /// <summary>
        /// Short-circuiting means the extended styles are read only for own windows.
        /// </summary>
        public bool IsMatch(IWindowHandle windowHandle) => windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
    
    internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
    {
        /// <summary>
        /// The handle is never inspected.
        /// </summary>
        public bool IsMatch(IWindowHandle windowHandle) => true;
    }
}
