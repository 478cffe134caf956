/*
 * Matches a window handle whenever IsOwnWindow accepts it.
 */
using System.Windows;
using TordaLor.Scaffolding;
using PInvoke;
using TordaLor.Native;
using WindowStylesEx = PInvoke.User32.WindowStylesEx;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // No style test: layered and non-layered own windows both match.
        return TordaLor.Scaffolding.WindowHandleExtensions.IsOwnWindow(windowHandle);
    }
}
