/*
 * Window tracker matcher that accepts every window, ignoring the handle.
 */
namespace TordaLor.Native;

internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
