/*
 * Accepts a window handle exactly when IsOwnWindow is true, whatever its styles.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}
