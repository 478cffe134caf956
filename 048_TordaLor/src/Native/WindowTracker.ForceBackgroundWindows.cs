using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    /// <summary>
    /// Checks that current window belongs to current process
    /// </summary>
    /// <param name="windowHandle"></param>
    /// <returns></returns>
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow();
    }
}
internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    /// <summary>
    /// Checks that current window belongs to current process.
    /// Windows that have a WS_EX_LAYERED extended style are forced to belong to the background window.
    /// </summary>
    /// <remarks>
    /// https://learn.microsoft.com/en-us/windows/win32/winmsg/extended-window-styles
    /// </remarks>
    /// <param name="windowHandle"></param>
    /// <returns></returns>
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Ownership is checked first, so a layered window from another process never matches and
        // its extended styles are never read.
        if (!windowHandle.IsOwnWindow())
        {
            return false;
        }

        // Matches only when WS_EX_LAYERED is set. HasFlag ignores every other style bit, so a
        // window that is both layered and topmost still matches.
        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
