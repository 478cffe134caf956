/*
 * Three IWindowTrackerMatcher filters decide which windows qualify: this process's own windows,
 * only its own layered windows, or every window.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {

        return window.IsOwnWindow();
    }
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // Ownership is checked first, so extended styles are read only for this process's own
        // windows.
        var isNotMyWindow = !window.IsOwnWindow();
        if (isNotMyWindow)
        {
            return false;
        }

        return window.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
    }
}

internal sealed class AnyWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // Every window matches; no property of it is read.
        return true;
    }
}
