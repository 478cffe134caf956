/*
 * Accepts only windows for which IsOwnWindow holds and whose extended styles include
 * WS_EX_LAYERED.
 */
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle rawWindowHandle)
    {
        // Ownership is checked first, so extended styles are read only for own windows.
        if (!rawWindowHandle.IsOwnWindow())
        {
            return false;
        }
        return rawWindowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
