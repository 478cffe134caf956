/*
 * Three IWindowTrackerMatcher predicates: one accepts windows passing IsOwnWindow, one also
 * requires the WS_EX_LAYERED extended style, and one accepts every handle, null included.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle? windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}

internal sealed class OwnWindowLayeredStyleMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle? windowHandle)
    {
        // Ownership is checked first, so WindowStylesEx is read only for handles that passed it.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }
            
        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle? windowHandle)
    {
        return true;
    }
}
