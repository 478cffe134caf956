/*
 * Accepts a window exactly when IsOwnWindow returns true, applying no style or other checks.
 */
using TordaLor.Scaffolding;
using PInvoke;
using static PInvoke.User32;
namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}
