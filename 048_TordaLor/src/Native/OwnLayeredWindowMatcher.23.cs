using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
