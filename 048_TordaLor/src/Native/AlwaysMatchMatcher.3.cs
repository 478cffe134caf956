/*
 * Implements the tracker matcher by returning true for every window handle.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
