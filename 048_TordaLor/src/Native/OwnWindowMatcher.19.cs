/*
 * Matches exactly the windows for which the handle's IsOwnWindow check returns true.
 */
using PInvoke;
using TordaLor.Scaffolding;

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
