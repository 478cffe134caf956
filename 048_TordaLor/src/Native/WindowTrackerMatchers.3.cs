using PInvoke;
using TordaLor.Scaffolding;
using WindowStyles = PInvoke.User32.WindowStyles;
using WindowStylesEx = PInvoke.User32.WindowStylesEx;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
         return handle.IsOwnWindow();
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        // Ownership is checked first, so foreign windows never reach the style lookup.
        if (!handle.IsOwnWindow())
        {
            return false;
        }
            
        // Layered windows are WS_EX_LAYERED; an own window without that flag is rejected even
        // though the ownership check passed.
        return handle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class GenericWindowTrackerMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        // Matches every handle, so the tracker follows any window.
        return true;
    }
}
