/*
 * Turns window location-change events into a stream of one window's screen rectangle and exposes
 * it as a bindable Bounds property. Track gets an out-of-context hook limited to
 * EVENT_OBJECT_LOCATIONCHANGE from the hook factory, keeps only events for the tracked handle,
 * re-reads the rectangle for each and drops repeats. WindowBoundsTracker switches to a new Track
 * stream whenever its Window changes and copies each result into Bounds.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using PInvoke;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using User32 = PInvoke.User32;
using ReactiveUI;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Concurrency;

namespace TordaLor.Native;

internal sealed class WindowBoundsTrackerFactory : IWindowBoundsTrackerFactory
{
  private readonly TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory;

  public WindowBoundsTrackerFactory(TordaLor.Prism.IFactory<IWinEventHookWrapper, WinEventHookArguments> hookFactory)
  {
    this.hookFactory = hookFactory;
  }
  
  public IObservable<Rectangle?> Track(IWindowHandle windowHandle)
  {
    // The filter holds the handle so that the Where predicate and the Select projection both read
    // the same window.
    WindowHandleFilter windowHandleFilter = new WindowHandleFilter();
    windowHandleFilter.windowHandle = windowHandle;

    // Bounds come from a native query rather than from the event data, so every matching event
    // yields the window's current rectangle. DistinctUntilChanged then drops location events that
    // leave the rectangle unchanged.
    IObservable<Rectangle?> result = Observable.DistinctUntilChanged(
      Observable.Select(
        Observable.Where(
          hookFactory.Create(new WinEventHookArguments {Flags = User32.WindowsEventHookFlags.WINEVENT_OUTOFCONTEXT, EventMin = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE, EventMax = User32.WindowsEventHookType.EVENT_OBJECT_LOCATIONCHANGE}).WhenWindowEventTriggered, new Func<WinEventHookData, bool>(windowHandleFilter.IsSameWindow)).StartWithDefault(), new Func<WinEventHookData, Rectangle?>(windowHandleFilter.RetrieveBounds)));
    return result;
  }
  
  public IWindowBoundsTracker CreateTracker()
  {
    WindowBoundsTracker windowBoundsTracker = new WindowBoundsTracker(this);

    return windowBoundsTracker;
  }

  private sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker
  {
    private readonly WindowBoundsTrackerFactory trackerFactory;
    private IWindowHandle window;
    private Rectangle? bounds;

    public WindowBoundsTracker(WindowBoundsTrackerFactory trackerFactory)
    {
      this.trackerFactory = trackerFactory;

      // Switch drops the previous window's stream when Window changes, so that window's events
      // stop updating Bounds. A null Window emits a single null, which clears Bounds.
      this.WhenAnyValue(x => x.Window)
        .Select(x => x == null ? Observable.Return(default(Rectangle?)) : trackerFactory.Track(x))
        .Switch()
        .DistinctUntilChanged()
        .Subscribe(x => Bounds = x)
        .AddTo(Anchors);
    }

    public IWindowHandle Window
    {
      get => window;
      set
      {
        if (Equals(window, value))
        {
          return;
        }

        window = value;
        RaisePropertyChanged(nameof(Window));
      }
    }

    public Rectangle? Bounds
    {
      get => bounds;
      private set
      {
        // Equal rectangles return early, so they raise no property change.
        if (Nullable.Equals(Bounds, value))
        {
          return;
        }

        bounds = value;
        RaisePropertyChanged(nameof(Bounds));
      }
    }
  }

  private sealed class WindowHandleFilter
  {
    public IWindowHandle windowHandle;

    internal bool IsSameWindow(WinEventHookData eventData)
    {
      return eventData.WindowHandle == windowHandle.Handle;
    }

    internal Rectangle? RetrieveBounds(WinEventHookData eventData)
    {
      // The event data is ignored, and the rectangle is always read live from the handle.
      return UnsafeNative.RetrieveWindowRectangle(windowHandle.Handle);
    }
  }
}
