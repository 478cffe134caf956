/*
 * Three window-tracker matchers: one accepts handles whose IsOwnWindow check passes, one accepts
 * only those that also have the layered extended style, and one accepts every handle.
 */
using System.Linq.Expressions;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class AllOwn : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hWnd)
    {
        return hWnd.IsOwnWindow();
    }
}

internal sealed class NotAllOwn : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hWnd)
    {
        // Styles are read only after the own-window check passes.
        if (!hWnd.IsOwnWindow())
        {
            return false;
        }

        return hWnd.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AllHandles : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hWnd)
    {
        return true;
    }
}
