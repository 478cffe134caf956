namespace TordaLor.Native;

internal sealed class WindowTrackerProcessNameMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher processNameMatcher;

    public WindowTrackerProcessNameMatcher(IStringMatcher windowTitle)
    {
        processNameMatcher = windowTitle;
    }

    /// <summary>
    /// Matching uses only the window's title, tested against the supplied string matcher.
    /// </summary>
    public bool IsMatch(IWindowHandle window)
    {
        return processNameMatcher.IsMatch(window.Title);
    }
}
