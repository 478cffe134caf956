/*
 * Accepts every window handle, even null, because IsMatch returns true without inspecting its
 * argument.
 */
namespace TordaLor.Native;

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
