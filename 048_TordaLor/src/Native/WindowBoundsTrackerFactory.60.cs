/*
 * Turns a window into a stream of its screen rectangle, driven by an out-of-context WinEvent hook
 * that reports location changes. Each Track call asks hookFactory for its own hook.
 */
using System;
using System.Drawing;
using System.Reactive.Linq;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
    private readonly IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

    public WindowBoundsTrackerFactory(IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
    {
        this.hookFactory = hookFactory;
    }

    public IObservable<Rectangle?> Track(IWindowHandle window)
    {
        // EventMin equals EventMax, so only location-change events are hooked, and they arrive for
        // every window until filtered by handle.
        return hookFactory.Create(new WinEventHookArguments
               {
                   Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT,
                   EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE,
                   EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE
               }).WhenWindowEventTriggered
               .Where(x => x.WindowHandle == window.Handle)
               .StartWithDefault()
               .Select(x => (Rectangle?)UnsafeNative.RetrieveWindowRectangle(window.Handle))
               .DistinctUntilChanged();
    }

    public IWindowBoundsTracker CreateTracker()
    {
        return new WindowBoundsTracker(this);
    }
}
