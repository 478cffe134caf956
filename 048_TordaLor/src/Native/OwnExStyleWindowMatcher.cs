/*
 * Matches a window only when IsOwnWindow reports it as own and it has the layered extended style.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnExStyleWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        var ownWindow = window.IsOwnWindow();
        // Checked first, so other windows' extended styles are never read.
        if (!ownWindow)
        {
            return false;
        }
        
        return window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
