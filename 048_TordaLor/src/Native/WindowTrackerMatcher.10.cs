/*
 * Decides whether a window matches by passing only its title to the injected string matcher.
 */
namespace TordaLor.Native;

internal sealed class WindowTrackerMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher matcher;

    public WindowTrackerMatcher(IStringMatcher matcher)
    {
        this.matcher = matcher;
    }

    public bool IsMatch(IWindowHandle handle)
    {
        return matcher.IsMatch(handle.Title);
    }
}
