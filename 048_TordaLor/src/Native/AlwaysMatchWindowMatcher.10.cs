/*
 * Matcher that accepts every window handle it is given, so nothing is filtered out.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
