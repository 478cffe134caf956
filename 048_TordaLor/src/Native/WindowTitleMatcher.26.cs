/*
 * Matches a window when the injected string matcher accepts its title.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher(IStringMatcher stringMatcher) : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return stringMatcher.IsMatch(windowHandle.Title);
    }
}
