/*
 * Window tracker matcher accepting handles whose IsOwnWindow check succeeds, ignoring window
 * styles.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native
{
    internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle handle)
        {
            return handle.IsOwnWindow();
        }
    }
}
