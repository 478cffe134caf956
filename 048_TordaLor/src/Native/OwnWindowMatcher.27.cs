/*
 * Accepts only windows that pass the own-window check, whatever their styles.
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

internal sealed class OwnWindowMatcher : IWindowTrackerMatcher
{
    public bool IsMatch(IWindowHandle window)
    {
        // The result comes straight from WindowHandleExtensions.IsOwnWindow, with no extra
        // condition.
        return WindowHandleExtensions.IsOwnWindow(window);
    }
}
