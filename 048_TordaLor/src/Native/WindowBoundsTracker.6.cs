/*
 * Keeps the screen rectangle of whichever window is assigned to Window, re-subscribing to the
 * owning factory's bounds stream each time the window changes. The constructor's pipeline does all
 * the work, and a null window yields null bounds. The subscription is added to Anchors, so it
 * lasts only as long as the tracker.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reactive.Linq;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace TordaLor.Native;

internal sealed class WindowBoundsTracker : DisposableReactiveObject, IWindowBoundsTracker, IDisposableReactiveObject, IDisposable, INotifyPropertyChanged
{
    private readonly WindowBoundsTrackerFactory owner;
    private IWindowHandle window;
    private Rectangle? bounds;

    public IWindowHandle Window
    {
        get
        {
            return window;
        }
        set
        {
            if (!object.Equals(window, value))
            {
                window = value;
                RaisePropertyChanged("Window");
            }
        }
    }

    public Rectangle? Bounds
    {
        get
        {
            return bounds;
        }
        private set
        {
            // Equal values return early, so subscribers never get a Bounds notification that does
            // not change anything.
            if (Nullable.Equals(Bounds, value))
            {
                return;
            }
            bounds = value;
            RaisePropertyChanged("Bounds");
        }
    }

    public WindowBoundsTracker(WindowBoundsTrackerFactory owner)
    {
        this.owner = owner;
        // Switch drops the previous window's stream when a new window arrives, so a late event
        // from the old window cannot overwrite the new window's bounds.
        this.WhenAnyValue(x => x.Window)
            .Select(w => (w != null) ? owner.Track(w) : Observable.Return((Rectangle?)null))
            .Switch()
            .DistinctUntilChanged()
            .Subscribe(delegate(Rectangle? r)
            {
                Bounds = r;
            }).AddTo(Anchors);
    }
}
