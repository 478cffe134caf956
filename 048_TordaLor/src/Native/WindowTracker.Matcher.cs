/*
 * Three window filters behind one matcher interface: windows that pass IsOwnWindow, those same
 * windows only when they carry the layered extended style, or every window.
 */
using PInvoke;
using TordaLor.Scaffolding;
using User32 = PInvoke.User32;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle wnd)
    {
        return wnd.IsOwnWindow();
    }
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle wnd)
    {
        // Both checks must pass, so an own window without WS_EX_LAYERED is rejected.
        return wnd.IsOwnWindow()
               && wnd.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle wnd)
    {
        // Accepts every handle without inspecting it.
        return true;
    }
}
