/*
 * Matches a window only when IsOwnWindow is true and its extended styles include WS_EX_LAYERED.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using TordaLor.Scaffolding;
using PInvoke;

namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // Short-circuits, so the style flags are read only for own windows.
        return windowHandle.IsOwnWindow() 
               && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
