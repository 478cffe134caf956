/*
 * Window-tracker matcher whose result is just IsOwnWindow for the handle, so, unlike the layered
 * variant, extended styles are ignored.
 */
using System.Collections.Concurrent;
using TordaLor.Native;
using PInvoke;
using TordaLor.Scaffolding;
using WindowStyles = PInvoke.User32.WindowStyles;
using WindowStylesEx = PInvoke.User32.WindowStylesEx;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return window.IsOwnWindow();
    }
}
