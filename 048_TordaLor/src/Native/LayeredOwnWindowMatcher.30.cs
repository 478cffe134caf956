/*
 * Matches windows that pass IsOwnWindow and also have the WS_EX_LAYERED extended style set.
 */
using TordaLor.Scaffolding;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Ownership is checked first, so the styles are read only for own windows.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }
        
        return windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}
