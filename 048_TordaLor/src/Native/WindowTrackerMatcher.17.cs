/*
 * Matches a window by passing only its title to the injected string matcher.
 */
namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public WindowTrackerMatcher(IStringMatcher stringMatcher)
    {
        this.stringMatcher = stringMatcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        // A null title is passed to the matcher unchanged, since no check happens here.
        return stringMatcher.IsMatch(windowHandle.Title);
    }
}
