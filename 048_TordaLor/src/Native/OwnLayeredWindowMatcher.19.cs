/*
 * Accepts a window only if IsOwnWindow is true and it carries WS_EX_LAYERED.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Rejects before reading extended styles when IsOwnWindow fails.
        if (!windowHandle.IsOwnWindow())
        {
            return false;    
        }
        
        return windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
