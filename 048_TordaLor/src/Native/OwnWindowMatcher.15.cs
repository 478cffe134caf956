/*
 * Window-tracker matcher accepting handles that pass IsOwnWindow, whatever their window styles.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}
