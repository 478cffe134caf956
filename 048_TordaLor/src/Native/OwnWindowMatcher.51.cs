/*
 * Accepts a window exactly when IsOwnWindow returns true, regardless of its styles.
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
