/*
 * Three window-tracker filters: one accepts handles that report IsOwnWindow, one also requires the
 * WS_EX_LAYERED extended style, and one accepts every handle.
 */
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native
{
    internal sealed class OwnWindowsOnlyMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return windowHandle.IsOwnWindow();
        }
    }

    internal sealed class OwnTransparentWindowsOnlyMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            // The && short-circuits, so WindowStylesEx is read only for windows that pass
            // IsOwnWindow.
            return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        }
    }
    
    internal sealed class NonCheckingMatcher : IWindowTrackerMatcher
    {
        public bool IsMatch(IWindowHandle windowHandle)
        {
            return true;
        }
    }
}
