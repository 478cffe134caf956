/*
 * Window matcher that accepts a handle only when it is an own window that also has the layered
 * extended style.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class StyledOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
	    var isOwnWindow = windowHandle.IsOwnWindow();
	    // Foreign windows are rejected before their extended styles are read.
	    if (!isOwnWindow)
	    {
		    return false;
	    }
	    
        var hasLayeredStyle = windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
        return hasLayeredStyle;
    }
}
