namespace TordaLor.Native;

/// <summary>
/// The windows whose title matches, e.g. the program's main window or its overlay windows (the named trackers
/// "Main" and "OverlayWindow" of 010's EyeControlsRegistrations).
/// </summary>
public sealed class WindowTracker : IWindowTrackerMatcher, IWindowTracker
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
