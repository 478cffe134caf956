/*
 * Decides whether a window matches by passing its current title to the supplied string matcher and
 * returning that matcher's answer.
 */
#pragma warning disable IDE0130
namespace TordaLor.Native;

internal sealed class TitleWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public TitleWindowMatcher(IStringMatcher tabString)
    {
        titleMatcher = tabString;
    }

    public bool IsMatch(IWindowHandle windowHandle)
    {
        return titleMatcher.IsMatch(windowHandle.Title);
    }
}
