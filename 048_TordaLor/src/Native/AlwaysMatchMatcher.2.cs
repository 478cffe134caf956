/*
 * Matcher that accepts every window handle without inspecting any of its properties.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
