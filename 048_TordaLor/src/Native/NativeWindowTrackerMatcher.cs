/*
 * Window predicates for trackers: handles where IsOwnWindow holds, those that also carry the
 * layered extended style, or any handle at all.
 */
using PInvoke;
using TordaLor.Scaffolding;
using static PInvoke.User32;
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
    /// <summary>
    /// WindowStylesEx is read only when IsOwnWindow is true, and both checks must pass.
    /// </summary>
    public bool IsMatch(IWindowHandle windowHandle) => windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
}
internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        return true;
    }
}
