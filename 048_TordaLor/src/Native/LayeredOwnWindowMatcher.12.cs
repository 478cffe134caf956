/*
 * Accepts only windows owned by this process that also carry the layered extended style.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        var isOwnProcessWindow = window.IsOwnWindow();
        // Other processes' windows are rejected before their extended styles are read.
        if (!isOwnProcessWindow)
        {
            return false;
        }
        
        return window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
