/*
 * Decides whether a window matches by passing its title to an injected string matcher and
 * returning that answer unchanged.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher matcher)
    {
        titleMatcher = matcher;
    }

    public bool IsMatch(IWindowHandle handle)
    {
        return titleMatcher.IsMatch(handle.Title);
    }
}
