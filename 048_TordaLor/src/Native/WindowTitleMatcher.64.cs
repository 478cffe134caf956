/*
 * Decides whether a window matches by handing only its title to the injected string matcher; other
 * window properties are ignored.
 */
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher stringMatcher;

    public WindowTitleMatcher(IStringMatcher windowTitleMatcher)
    {
        stringMatcher = windowTitleMatcher;
    }
    
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return stringMatcher.IsMatch(windowHandle.Title);
    }
}
