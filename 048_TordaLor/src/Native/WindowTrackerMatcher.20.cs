/*
 * Decides whether a window is tracked by testing only its title against the injected string
 * matcher.
 */
namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher matcher;

    public WindowTrackerMatcher(IStringMatcher matcher)
    {
        this.matcher = matcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return matcher.IsMatch(windowHandle.Title);
    }
}
