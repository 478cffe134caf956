/*
 * Decides whether a window matches by passing only its title to the injected string matcher, so
 * other window properties never affect the result.
 */
using TordaLor;
using TordaLor.Native;

namespace TordaLor.Native;

internal sealed class WindowTitleMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher windowTitleMatcher;

    public WindowTitleMatcher(IStringMatcher windowTitleMatcher)
    {
        this.windowTitleMatcher = windowTitleMatcher;
    }

    public bool IsMatch(IWindowHandle process)
    {
        return windowTitleMatcher.IsMatch(process.Title);
    }
}
