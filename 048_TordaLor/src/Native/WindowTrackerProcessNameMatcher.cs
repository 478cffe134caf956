namespace TordaLor.Native;

internal sealed class WindowTrackerProcessNameMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher processNameMatcher;

    public WindowTrackerProcessNameMatcher(IStringMatcher processName)
    {
        processNameMatcher = processName;
    }

    /// <summary>
    /// Matching uses only the window's process name, tested against the supplied string matcher.
    /// </summary>
    public bool IsMatch(IWindowHandle window)
    {
        return processNameMatcher.IsMatch(window.ProcessName);
    }
}
