/*
 * Implements IWindowTrackerMatcher by accepting a window only when IsOwnWindow returns true for it
 * and its extended styles include the WS_EX_LAYERED flag.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Native.Interop;
using TordaLor.Scaffolding;
using WindowsHook;
using static PInvoke.User32;
using Process = System.Diagnostics.Process;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // The && short-circuits, so WindowStylesEx is read only for windows that IsOwnWindow
        // accepts.
        return window.IsOwnWindow() && window.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}
