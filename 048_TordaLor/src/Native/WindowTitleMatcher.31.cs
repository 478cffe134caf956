/*
 * Decides whether a window matches by passing its title to the string matcher supplied at
 * construction.
 */
using TordaLor.Native;

namespace TordaLor.Native;

sealed internal class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle window)
    {
        return titleMatcher.IsMatch(window.Title);
    }
}
