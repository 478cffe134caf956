/*
 * Window-tracker matcher that accepts every handle given to it, without inspecting it.
 */
using PInvoke;

namespace TordaLor.Native;

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
