/*
 * Window matcher that accepts a handle only when the handle reports itself as an own window.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
	    var isOwnWindow = windowHandle.IsOwnWindow();
        return isOwnWindow;
    }
}
