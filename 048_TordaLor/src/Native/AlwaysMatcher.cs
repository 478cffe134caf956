/*
 * Window tracker matcher that accepts every handle, so nothing gets filtered out.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class AlwaysMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return true;
    }
}
