/*
 * Implements IWindowTrackerMatcher by accepting every window that IsOwnWindow accepts, whatever
 * its styles.
 */
using TordaLor.Native.Interop;
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return window.IsOwnWindow();
        }
    }
}
