/*
 * Matches a window by passing its title to the injected string matcher and returning that result
 * unchanged.
 */
namespace TordaLor.Native;

internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public TitleWindowMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return titleMatcher.IsMatch(windowHandle.Title);
    }
}
