/*
 * Window tracker matcher that accepts every handle, ignoring its properties.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle input)
    {
        return true;
    }
}
