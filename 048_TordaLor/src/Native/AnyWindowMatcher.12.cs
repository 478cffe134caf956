/*
 * Accepts every window handle unconditionally, so a tracker using it filters nothing out.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
