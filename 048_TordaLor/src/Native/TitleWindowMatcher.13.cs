/*
 * Matches a window by handing its title to the injected string matcher, which alone decides the
 * result.
 */
namespace TordaLor.Native;

internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher matcher;

    public TitleWindowMatcher(
        IStringMatcher matcher)
    {
        this.matcher = matcher;
    }
    
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return matcher.IsMatch(windowHandle.Title);
    }

}
