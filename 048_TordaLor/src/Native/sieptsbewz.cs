namespace TordaLor.Native;

internal sealed class sieptsbewz : IWindowTrackerMatcher
{
    private readonly IStringMatcher windowTitleMatcher;
    
    public sieptsbewz(IStringMatcher windowTitleMatcher)
    {
        this.windowTitleMatcher = windowTitleMatcher;
    }

    public bool IsMatch(IWindowHandle hWnd)
    {
        return windowTitleMatcher.IsMatch(hWnd.Title);
    }
}
