/*
 * Matches a window by passing its title to the injected string matcher; nothing else about the
 * window is checked.
 */
namespace TordaLor.Native;

internal sealed class TitleWindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public TitleWindowTrackerMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return titleMatcher.IsMatch(windowHandle.Title);
    }
}
