/*
 * Turns a string matcher into a window matcher by testing each window's title, which is read from
 * the handle on every IsMatch call.
 */
namespace TordaLor.Native;

internal sealed class WindowTitleStringMatcher : IWindowTrackerMatcher
{
    private readonly IStringMatcher windowTitleMatcher;
    
    public WindowTitleStringMatcher(IStringMatcher windowTitleMatcher)
    {
        this.windowTitleMatcher = windowTitleMatcher;
    }

    public bool IsMatch(IWindowHandle hWnd)
    {
        return windowTitleMatcher.IsMatch(hWnd.Title);
    }
}
