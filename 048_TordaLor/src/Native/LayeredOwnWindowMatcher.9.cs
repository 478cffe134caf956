/*
 * Window-tracker matcher accepting only handles that pass IsOwnWindow and are layered.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Both checks must hold; an own window without WS_EX_LAYERED is rejected.
        return (windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED));
    }
}
