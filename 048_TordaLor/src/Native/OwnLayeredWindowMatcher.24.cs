/*
 * Matches windows that IsOwnWindow accepts and that also carry the layered extended style.
 */
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Security;
using System.Windows.Threading;
using PInvoke;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle windowHandle)
    {
        // The && short-circuits, so a window failing the ownership check never has its extended
        // styles read here.
        return windowHandle.IsOwnWindow() && windowHandle.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
