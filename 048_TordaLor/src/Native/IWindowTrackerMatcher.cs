/*
 * Three window-tracker predicates: one accepts windows this process owns, one also requires the
 * layered extended style, and one accepts every handle.
 */
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle) => windowHandle.IsOwnWindow();
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    /// <summary>
    /// The &amp;&amp; short-circuits, so extended styles are read only for owned windows.
    /// </summary>
    public bool IsMatch(IWindowHandle windowHandle) => windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(PInvoke.User32.WindowStylesEx.WS_EX_LAYERED);
}

internal sealed class AlwaysMatchMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle) => true;
}
