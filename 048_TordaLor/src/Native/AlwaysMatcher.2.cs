/*
 * Matcher that accepts every window it is given, without inspecting it.
 */
using PInvoke;

namespace TordaLor.Native;

internal sealed class AlwaysMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
