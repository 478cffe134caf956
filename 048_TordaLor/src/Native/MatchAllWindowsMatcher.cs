/*
 * Tracker matcher that accepts every window handle, whatever its properties.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class MatchAllWindowsMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
