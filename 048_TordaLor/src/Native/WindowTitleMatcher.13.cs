/*
 * A window matches when the injected string matcher accepts its Title, so all matching rules live
 * in that matcher.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher Matcher;

    public WindowTitleMatcher(IStringMatcher matcher)
    {
        Matcher = matcher;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return Matcher.IsMatch(windowHandle.Title);
    }
}
