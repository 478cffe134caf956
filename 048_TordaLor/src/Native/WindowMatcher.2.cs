/*
 * Two window-tracker matchers: one accepts any handle whose IsOwnWindow is true, the other also
 * requires the layered extended style.
 */
using System.Windows;
using System.Windows.Interop;
using PInvoke;
using TordaLor.Scaffolding;
using Window = System.Windows.Window;
using System.Windows.Media.Animation;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Checking ownership first means extended styles are only read for own windows.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }

        // True whenever the layered bit is set, whatever other extended styles are present.
        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
