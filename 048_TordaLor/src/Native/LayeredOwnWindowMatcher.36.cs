/*
 * Matches a window handle only if IsOwnWindow accepts it and its extended styles carry the layered
 * flag.
 */
using System.Windows;
using TordaLor.Scaffolding;
using PInvoke;
using TordaLor.Native;
using WindowStylesEx = PInvoke.User32.WindowStylesEx;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        if (!TordaLor.Scaffolding.WindowHandleExtensions.IsOwnWindow(windowHandle))
        {
            return false;
        }

        // Styles are read only after the ownership check passes.
        return windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}
