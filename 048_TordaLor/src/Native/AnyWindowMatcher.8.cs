/*
 * Window tracker matcher that accepts every window handle, so it filters nothing out.
 */
using TordaLor.Native;
using TordaLor.Scaffolding;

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
