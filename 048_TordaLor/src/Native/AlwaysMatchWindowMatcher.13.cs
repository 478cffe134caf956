/*
 * Window matcher that accepts every handle, returning true without inspecting it.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
