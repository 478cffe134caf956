/*
 * Window tracker matcher that accepts every window handle without inspecting any of its
 * properties.
 */
namespace TordaLor.Native;

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
