/*
 * Accepts every window handle given to the tracker matcher, without reading any of its properties.
 */
using PInvoke;
using TordaLor.Scaffolding;
using WindowsHook;

namespace TordaLor.Native
{
    internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle window)
        {
            return true;
        }
    }
}
