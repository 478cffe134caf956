/*
 * Decides whether a window matches by passing its title to the injected string matcher, which
 * holds the actual matching rule.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public WindowTitleMatcher(IStringMatcher stringMatcher)
    {
        this.stringMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle window) => stringMatcher.IsMatch(window.Title);
}
