namespace TordaLor.Native;

internal sealed class WindowTracker : IWindowTrackerMatcher
{
    private readonly IStringMatcher titleMatcher;

    public WindowTracker(IStringMatcher titleMatcher)
    {
        this.titleMatcher = titleMatcher;
    }

    public bool IsMatch(IWindowHandle handle)
    {
        // Only the title decides the match, so windows with equal titles are treated alike.
        return titleMatcher.IsMatch(handle.Title);
    }
}
