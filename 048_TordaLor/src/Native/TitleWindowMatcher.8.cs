/*
 * Decides whether a window matches by passing its title to the injected string matcher.
 */
namespace TordaLor.Native;

internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher matcher;

    public TitleWindowMatcher(IStringMatcher matcher)
    {
        this.matcher = matcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return matcher.IsMatch(windowHandle.Title);
    }
}
