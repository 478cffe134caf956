/*
 * Matches windows that IsOwnWindow accepts and whose extended styles include the WS_EX_LAYERED
 * flag.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle potentialWindow)
    {
        return potentialWindow.IsOwnWindow() && potentialWindow.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
