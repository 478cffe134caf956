/*
 * Decides whether a window should be tracked by testing only its title against the injected string
 * matcher.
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
