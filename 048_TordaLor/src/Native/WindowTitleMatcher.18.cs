/*
 * Matches a tracked window by passing only its title to an injected string matcher.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher matcher;

    public WindowTitleMatcher(IStringMatcher matcher)
    {
        this.matcher = matcher;
    }

    public bool IsMatch(IWindowHandle handle)
    {
        return matcher.IsMatch(handle.Title);
    }
}
