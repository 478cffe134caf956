/*
 * Decides whether a tracked window matches by passing its title to the configured string matcher.
 */
namespace TordaLor.Native;

internal sealed class TitleWindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public TitleWindowTrackerMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle window)
    {
        return titleMatcher.IsMatch(window.Title);
    }
}
