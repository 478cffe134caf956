namespace TordaLor.Native;

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
