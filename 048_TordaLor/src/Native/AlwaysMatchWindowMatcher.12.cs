/*
 * Window tracker matcher that accepts every window handle without inspecting it.
 */
using PInvoke;

namespace TordaLor.Native
{
    internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle handle)
        {
            return true;
        }
    }
}
