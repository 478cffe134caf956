/*
 * Accepts every candidate window handle, returning true without inspecting any of its properties.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle potentialWindow)
    {
        return true;
    }
}
