/*
 * Three IWindowTrackerMatcher predicates over window handles: one accepts windows for which
 * IsOwnWindow holds, one further requires a layered style, and one accepts everything.
 */
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Native.Internal;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        return handle.IsOwnWindow();
    }
}

internal sealed class OwnLayeredWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
            // Both conditions must hold; && short-circuits, so WindowStylesEx is read only for
            // handles that pass IsOwnWindow.
            return handle.IsOwnWindow() && handle.WindowStylesEx.HasFlag(WindowStylesEx.WS_EX_LAYERED);
    }
}
    
internal sealed class AlwaysMatchWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle handle)
    {
        // Accepts every handle without inspecting it.
        return true;
    }
}
