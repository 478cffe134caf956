using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hwnd)
    {
        return hwnd.IsOwnWindow();
    }
}

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hwnd)
    {
        // Both conditions must hold: an own window without the layered extended style is rejected,
        // and IsOwnWindow is checked first so foreign windows never reach the style read.
        return hwnd.IsOwnWindow() && hwnd.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class EmptyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle hwnd)
    {
        // Accepts every handle unconditionally, including ones that are not the application's own.
        return true;
    }
}
