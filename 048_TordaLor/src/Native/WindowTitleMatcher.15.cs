/*
 * Matches a window by passing its Title to the injected string matcher, whose rules alone decide
 * the result.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher windowTitleMatcher;
    public WindowTitleMatcher(IStringMatcher windowTitleMatcher)
    {
        this.windowTitleMatcher = windowTitleMatcher;
    }
        
    public bool IsMatch(IWindowHandle handle)
    {
        return windowTitleMatcher.IsMatch(handle.Title);
    }

}
