/*
 * Window tracker matcher that accepts every window handle without inspecting it, so every tracked
 * window qualifies.
 */
using JetBrains.Annotations;
using PInvoke;
using PropertyBinder;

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
