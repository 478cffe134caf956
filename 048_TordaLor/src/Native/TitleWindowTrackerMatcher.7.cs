/*
 * Matches a window by passing its title to the supplied string matcher and returning that
 * matcher's answer unchanged.
 */
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class TitleWindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher matcher;

    public TitleWindowTrackerMatcher(IStringMatcher matcher)
    {
        this.matcher = matcher;
    }

    public bool IsMatch(IWindowHandle windowId)
    {
        return matcher.IsMatch(windowId.Title);
    }
}
