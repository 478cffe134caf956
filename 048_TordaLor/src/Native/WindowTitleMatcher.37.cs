/*
 * Matches a window by passing its Title to the injected string matcher and returning that
 * matcher's verdict unchanged.
 */
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher pattern;

    public WindowTitleMatcher(IStringMatcher pattern)
    {
        this.pattern = pattern;
    }
    
    public bool IsMatch(IWindowHandle window)
    {
        return pattern.IsMatch(window.Title);
    }
}
