/*
 * Accepts only windows that pass the own-window check and carry the layered extended style.
 */
using TordaLor.Scaffolding;
using DynamicData;
using PInvoke;
using PropertyBinder;
using TordaLor;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Windows.Threading;


namespace TordaLor.Native;

internal sealed class LayeredOwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // && short-circuits: extended styles are read only for own windows.
        return WindowHandleExtensions.IsOwnWindow(window) && window.WindowStylesEx.HasFlag(User32.WindowStylesEx.WS_EX_LAYERED);
    }
}
