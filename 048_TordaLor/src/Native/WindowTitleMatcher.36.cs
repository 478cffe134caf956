/*
 * Decides whether a window matches by passing its title to an injected string matcher and
 * returning that result unchanged.
 */
namespace TordaLor.Native;


internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public WindowTitleMatcher(IStringMatcher stringMatcher)
    {
        this.stringMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle handle)
    {
        return stringMatcher.IsMatch(handle.Title);
    }
}
