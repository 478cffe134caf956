/*
 * Matches a window by passing its current title to an injected string matcher, which decides the
 * result.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher {
    private readonly IStringMatcher titleMatcher;

    public WindowTitleMatcher(IStringMatcher input) {
        titleMatcher = input;
    }

    public bool IsMatch(IWindowHandle handle) {
        return titleMatcher.IsMatch(handle.Title);
    }
}
