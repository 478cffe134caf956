/*
 * Three window filters: one accepts handles whose IsOwnWindow returns true, one also requires the
 * WS_EX_LAYERED extended style, and one accepts every handle.
 */
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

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
        if (handle.IsOwnWindow() is false)
        {
            return false;
        }
        // HasFlag checks only the layered bit, so any other extended styles set alongside it don't
        // affect the result.
        return handle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return true;
    }
}
