/*
 * Matches window handles that IsOwnWindow accepts and whose extended styles include WS_EX_LAYERED.
 */
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle options)
    {
        return options.IsOwnWindow() && options.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
