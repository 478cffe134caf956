/*
 * Window matcher that accepts every window handle, filtering out nothing.
 */
namespace TordaLor.Native;

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return true;
    }
}
