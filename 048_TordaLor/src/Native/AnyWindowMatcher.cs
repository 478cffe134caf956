/*
 * Accepts every window handle passed to it, whatever its owner, styles or any other property.
 */
using TordaLor.Scaffolding;

using PInvoke;
using static PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return true;
        }
    }
}
