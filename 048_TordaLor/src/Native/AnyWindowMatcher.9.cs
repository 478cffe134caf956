/*
 * Window tracker matcher that accepts every window handle, whatever its properties.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
