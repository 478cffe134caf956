/*
 * Decides whether a window matches by passing its Title to the injected string matcher and
 * returning that result.
 */
namespace TordaLor.Native;

internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public TitleWindowMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle targetWindow)
    {
        return titleMatcher.IsMatch(targetWindow.Title);
    }
}
