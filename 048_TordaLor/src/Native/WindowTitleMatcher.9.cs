/*
 * Matches a tracked window by passing its title to the injected string matcher and returning that
 * matcher's answer.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle windowInfo)
    {
        return titleMatcher.IsMatch(windowInfo.Title);
    }
}
