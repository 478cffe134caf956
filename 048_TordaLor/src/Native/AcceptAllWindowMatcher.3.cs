/*
 * Window tracker matcher whose IsMatch accepts every window handle unconditionally.
 */
namespace TordaLor.Native;

internal sealed class AcceptAllWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
