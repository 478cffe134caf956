/*
 * Matches a window by handing only its title to the injected string matcher; nothing else about
 * the window counts.
 */
namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTrackerMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle window)
    {
        return titleMatcher.IsMatch(window.Title);
    }
}
