namespace TordaLor.Native;

internal sealed class TitleMatchingWindowMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public TitleMatchingWindowMatcher(IStringMatcher windowTitle)
    {
        titleMatcher = windowTitle;
    }

    /// <summary>
    /// Matching uses only the window's title, tested against the supplied string matcher.
    /// </summary>
    public bool IsMatch(IWindowHandle window)
    {
        return titleMatcher.IsMatch(window.Title);
    }
}
