/*
 * Window matcher that accepts every window handle it is given, without inspecting it.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        var isMatch = true;
        return isMatch;
    }
}
