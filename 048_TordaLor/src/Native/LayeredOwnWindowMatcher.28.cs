/*
 * Accepts a window only when IsOwnWindow holds and its extended styles include WS_EX_LAYERED;
 * short-circuiting skips reading styles otherwise.
 */
using TordaLor.Scaffolding;
using PInvoke;
using static PInvoke.User32;
namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}
