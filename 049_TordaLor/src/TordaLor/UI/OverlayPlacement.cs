/*
 * Shows overlay elements above registered FrameworkElements and renders them on a separate STA
 * thread. RegisterOverlay stores an OverlayRegistration under a new Guid. That registration
 * follows its owner's Loaded and visibility events, and once the owner is loaded and visible it
 * asks the root's OverlayAdorner to create the overlay at the owner's bounds in root coordinates.
 * Each visual root gets one adorner, built over the first AdornerDecorator found and cached on the
 * root through a read-only attached property. Overlay elements live in a Canvas on the render
 * thread and are tagged with their Guid, and every later move, resize or removal is queued to that
 * thread's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;

namespace TordaLor.UI;

internal static class OverlayPlacement
{
    /// <summary>
    ///     Gets the overlay ID attached to the element.
    /// </summary>
    [AttachedPropertyBrowsableForType(typeof(UIElement))]
    private static Guid GetOverlayId(UIElement element)
    {
        // Reads the tag that AddOverlay puts on each overlay element; an untagged element returns
        // Guid.Empty.
        return (Guid) element.GetValue(OverlayIdProperty);
    }

    /// <summary>
    ///     Sets the overlay ID attached to the element.
    /// </summary>
    private static void SetOverlayId(UIElement element, Guid value)
    {
        // Written through the private key because the property is registered read-only.
        element.SetValue(OverlayIdPropertyKey, value);
    }


    /// <summary>
    ///     Gets the overlay host of the element.
    /// </summary>
    [AttachedPropertyBrowsableForType(typeof(UIElement))]
    private static OverlayPlacement.OverlayAdorner GetOverlayHost(UIElement element)
    {
        return (OverlayPlacement.OverlayAdorner) element.GetValue(OverlayHostProperty);
    }

    /// <summary>
    ///     Sets the overlay host of the element.
    /// </summary>
    private static void SetOverlayHost(UIElement element, OverlayPlacement.OverlayAdorner value)
    {
        element.SetValue(OverlayHostPropertyKey, value);
    }

    /// <summary>
    ///     Gets the overlay host of the element's root, creating it when needed.
    /// </summary>
    private static OverlayPlacement.OverlayAdorner GetOrCreateOverlayHost(UIElement element)
    {
        // The last UIElement returned by VisualAncestors is taken as the root. When there is none,
        // no host can be found.
        UIElement root = element.VisualAncestors()
            .OfType<UIElement>()
            .LastOrDefault();
        if (root == null)
        {
            return null;
        }

        // A host cached on the root is reused, so every element under that root shares one adorner
        // and one render thread.
        OverlayPlacement.OverlayAdorner host = GetOverlayHost(root);
        if (host != null)
        {
            return host;
        }

        // The first AdornerDecorator under the root supplies the element to adorn. Without a
        // decorator or its child there is nothing to attach to.
        AdornerDecorator decorator = root.VisualDescendants()
            .OfType<AdornerDecorator>()
            .FirstOrDefault();
        if (decorator?.Child == null)
        {
            return null;
        }

        host = new OverlayPlacement.OverlayAdorner(decorator.Child);

        // A BusyAdornerDecorator receives the host through its BusyIndicatorHost property rather
        // than through the adorner layer.
        if (decorator is BusyAdornerDecorator busyAdornerDecorator)
        {
            busyAdornerDecorator.BusyIndicatorHost = host;
        }
        else
        {
            decorator.AdornerLayer.Add(host);
        }

        // Caching on the root is what makes later calls return this host instead of building
        // another adorner and thread.
        SetOverlayHost(root, host);

        return host;
    }

    public static Guid RegisterOverlay(FrameworkElement element, Func<UIElement> createElement)
    {
        // The Guid is both the registration key and the tag later put on the overlay element.
        // Callers keep it for UpdateOverlay and UnregisterOverlay.
        Guid overlayId = Guid.NewGuid();

        // Constructing the registration attaches its listeners and may show the overlay at once.
        Registrations[overlayId] = new OverlayPlacement.OverlayRegistration(element, createElement, overlayId);

        return overlayId;
    }

    public static void UnregisterOverlay(FrameworkElement element, Guid overlayId)
    {
        // An unknown or already removed id makes this a no-op.
        if (!Registrations.TryGetValue(overlayId, out var registration))
        {
            return;
        }

        registration.DetachListeners();
        Registrations.Remove(overlayId);
    }

    public static void MoveOverlays(FrameworkElement element, global::System.Windows.Point position)
    {
        // Only overlays currently shown for this element are moved, and the position is applied
        // unchanged as Canvas.Left and Canvas.Top.
        if (GetOrCreateOverlayHost(element) is not { } item)
        {
            return;
        }

        if (!OverlayIdsByElement.TryGetValue(element, out var list))
        {
            return;
        }

        foreach (Guid overlayId in list)
        {
            item.MoveOverlay(overlayId, position);
        }
    }

    public static void UpdateOverlay(FrameworkElement element, Guid overlayId, Action<UIElement> callback)
    {
        // The callback runs later on the render thread, and only if an overlay element with that
        // id is on the canvas.
        GetOrCreateOverlayHost(element)?.UpdateOverlayElement(overlayId, callback);
    }

    private static void HandleSizeChanged(object sender)
    {
        if (sender is not FrameworkElement frameworkElement ||
            GetOrCreateOverlayHost(frameworkElement) is not { } item)
        {
            return;
        }

        // Each overlay shown for the element takes the element's new render size, while its
        // position stays unchanged.
        global::System.Windows.Size renderSize = frameworkElement.RenderSize;
        foreach (Guid overlayId in OverlayIdsByElement[frameworkElement])
        {
            item.ResizeOverlay(overlayId, renderSize);
        }
    }

    /// <summary>
    /// Maps an owner to the ids of its shown overlays. ShowOverlay adds an owner's entry, and
    /// HideOverlay removes it once its list is empty.
    /// </summary>
    private static readonly Dictionary<FrameworkElement, List<Guid>> OverlayIdsByElement = new Dictionary<FrameworkElement, List<Guid>>();
    /// <summary>
    /// Holds every registration by id, whether or not its overlay is currently shown.
    /// </summary>
    private static readonly Dictionary<Guid, OverlayPlacement.OverlayRegistration> Registrations = new Dictionary<Guid, OverlayPlacement.OverlayRegistration>();

    /// <summary>
    /// Tags overlay elements with their id and defaults to Guid.Empty.
    /// </summary>
    private static readonly DependencyPropertyKey OverlayIdPropertyKey =
        DependencyProperty.RegisterAttachedReadOnly(StringLookup.wsmncqkoox(8411), typeof(Guid),
            typeof(OverlayPlacement), new FrameworkPropertyMetadata(Guid.Empty));

    private static readonly DependencyProperty OverlayIdProperty = OverlayIdPropertyKey.DependencyProperty;

    /// <summary>
    /// Caches the OverlayAdorner on a visual root; the null default means no host has been created
    /// yet.
    /// </summary>
    private static readonly DependencyPropertyKey OverlayHostPropertyKey =
        DependencyProperty.RegisterAttachedReadOnly(StringLookup.wsmncqkoox(8365),
            typeof(OverlayPlacement.OverlayAdorner), typeof(OverlayPlacement.OverlayAdorner),
            new FrameworkPropertyMetadata(null));

    private static readonly DependencyProperty OverlayHostProperty = OverlayHostPropertyKey.DependencyProperty;

    /// <summary>
    /// Ties one overlay id to its owner and element factory, and follows the owner's Loaded,
    /// visibility and size events through weak event managers.
    /// </summary>
    private class OverlayRegistration : IWeakEventListener
    {
        private readonly Func<UIElement> createElement;
        private readonly Guid overlayId;
        private readonly FrameworkElement owner;

        public OverlayRegistration(FrameworkElement element, Func<UIElement> createElement, Guid overlayId)
        {
            this.owner = element;
            this.createElement = createElement;
            this.overlayId = overlayId;

            // Size changes are listened to only while the overlay is shown; ShowOverlay adds that
            // listener.
            WeakEventManagerBase<IsVisibleWeakEventManager, FrameworkElement>.AddListener(element, this);
            WeakEventManagerBase<LoadedWeakEventManager, FrameworkElement>.AddListener(element, this);

            // An owner that is already visible gets its overlay now, because no visibility change
            // will arrive to trigger it.
            if (element.IsVisible)
            {
                this.ShowOverlay();
            }
        }

        /// <summary>
        /// Dispatches on the manager type, and returns false to report an event from any other
        /// manager as unhandled.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(IsVisibleWeakEventManager))
            {
                this.HandleIsVisibleChanged((EventArgs<bool>) e);
                return true;
            }

            if (managerType == typeof(SizeChangedWeakEventManager))
            {
                OverlayPlacement.HandleSizeChanged(sender);
                return true;
            }

            if (managerType != typeof(LoadedWeakEventManager))
            {
                return false;
            }

            this.HandleLoaded();
            return true;
        }

        private void HandleLoaded()
        {
            // Covers the order in which IsVisible turned true before the owner was loaded, a case
            // HandleIsVisibleChanged skips.
            if (this.owner.IsVisible)
            {
                this.ShowOverlay();
            }
        }

        /// <summary>
        /// Becoming visible shows the overlay only once the owner is loaded. Becoming hidden stops
        /// size tracking and removes the overlay.
        /// </summary>
        private void HandleIsVisibleChanged(EventArgs<bool> args)
        {
            if (args.Value)
            {
                if (this.owner.IsLoaded)
                {
                    this.ShowOverlay();
                }
            }
            else
            {
                WeakEventManagerBase<SizeChangedWeakEventManager, FrameworkElement>.RemoveListener(this.owner, this);
                this.HideOverlay();
            }
        }

        public void DetachListeners()
        {
            // Removes the overlay and its id entry before all three listeners are detached.
            this.HideOverlay();
            WeakEventManagerBase<IsVisibleWeakEventManager, FrameworkElement>.RemoveListener(this.owner, this);
            WeakEventManagerBase<SizeChangedWeakEventManager, FrameworkElement>.RemoveListener(this.owner, this);
            WeakEventManagerBase<LoadedWeakEventManager, FrameworkElement>.RemoveListener(this.owner, this);
        }

        public void RequestArrange()
        {
            // Called for each shown overlay during the adorner's arrange pass, so each owner
            // arranges again.
            this.owner.InvalidateArrange();
        }

        private void ShowOverlay()
        {
            OverlayPlacement.OverlayAdorner host = OverlayPlacement.GetOrCreateOverlayHost(this.owner);
            UIElement uIElement = this.owner.VisualAncestors()
                .OfType<UIElement>()
                .LastOrDefault();
            if (uIElement == null)
            {
                return;
            }

            // Maps the owner's bounds into root coordinates. An owner of 100×20 at offset (30, 40)
            // in the root gives Rect(30, 40, 100, 20), which becomes the overlay's canvas position
            // and size.
            Rect rect = this.owner.TransformToAncestor(uIElement)
                .TransformBounds(new Rect(this.owner.RenderSize));
            host?.AddOverlay(this.createElement, this.overlayId, rect);
            if (!OverlayPlacement.OverlayIdsByElement.TryGetValue(this.owner, out var list))
            {
                list = new List<Guid>();
                OverlayPlacement.OverlayIdsByElement.Add(this.owner, list);
            }

            // Size tracking stops again in HandleIsVisibleChanged or DetachListeners.
            WeakEventManagerBase<SizeChangedWeakEventManager, FrameworkElement>.AddListener(this.owner, this);
            list.Add(this.overlayId);
        }

        private void HideOverlay()
        {
            // The element is removed later on the render thread, while the id leaves the owner's
            // list right away.
            OverlayPlacement.GetOrCreateOverlayHost(this.owner)?.RemoveOverlay(this.overlayId);

            if (OverlayPlacement.OverlayIdsByElement.TryGetValue(this.owner, out var list))
            {
                list.Remove(this.overlayId);
                if (list.Count == 0)
                {
                    OverlayPlacement.OverlayIdsByElement.Remove(this.owner);
                }
            }
        }
    }

    /// <summary>
    /// Hosts the overlays in a Canvas on its own background STA thread and shows that thread's
    /// visuals in the UI tree through a HostVisual.
    /// </summary>
    private sealed class OverlayAdorner : Adorner
    {
        /// <summary>
        /// Holds the ids of overlays on the canvas. It is written on the render thread and read
        /// during arrange on the UI thread, so every access takes its lock.
        /// </summary>
        private readonly HashSet<Guid> overlayIds;

        private readonly Thread renderThread;
        private readonly HostVisual hostVisual;

        private readonly AutoResetEvent dispatcherReady;

        /// <summary>
        /// Set on the render thread before dispatcherReady is signalled, and used to queue all
        /// canvas work.
        /// </summary>
        private Dispatcher dispatcher;

        private Canvas canvas;

        public OverlayAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            this.overlayIds = new HashSet<Guid>();
            this.hostVisual = new HostVisual();
            this.dispatcherReady = new AutoResetEvent(false);

            Panel.SetZIndex(this, IntLookup.wsmncqkopa(32));

            this.renderThread = new Thread(this.RunRenderThread);
            this.renderThread.SetApartmentState(ApartmentState.STA);
            this.renderThread.Name = StringLookup.wsmncqkoox(8370);
            // As a background thread it does not keep the process alive.
            this.renderThread.IsBackground = true;
            this.renderThread.Start();

            // The HostVisual is the adorner's only logical and visual child; GetVisualChild and
            // VisualChildrenCount return it alone.
            base.AddLogicalChild(this.hostVisual);
            base.AddVisualChild(this.hostVisual);

            // Blocks the constructing thread until the render thread has set dispatcher and
            // canvas, so no queued call finds either one null.
            this.dispatcherReady.WaitOne();
        }

        protected override global::System.Collections.IEnumerator LogicalChildren => this.EnumerateLogicalChildren();

        private IEnumerator<object> EnumerateLogicalChildren()
        {
            yield return this.hostVisual;
        }

        protected override int VisualChildrenCount => 1;

        public void AddOverlay(Func<UIElement> createElement, Guid overlayId, Rect bounds)
        {
            // The whole add runs on the render thread, where the factory creates the element so
            // that it belongs to that thread.
            this.BeginInvokeOnRenderThread(delegate
            {
                lock (this.overlayIds)
                {
                    // HashSet.Add returns false for an id already present, so a repeated add
                    // creates no second element.
                    if (!this.overlayIds.Add(overlayId))
                    {
                        return;
                    }
                }

                UIElement uIElement = createElement();
                OverlayPlacement.SetOverlayId(uIElement, overlayId);
                this.canvas.Children.Add(uIElement);
                Canvas.SetLeft(uIElement, bounds.X);
                Canvas.SetTop(uIElement, bounds.Y);
                // SetCurrentValue changes Width and Height without replacing any binding or style
                // set on them.
                uIElement.SetCurrentValue(FrameworkElement.WidthProperty, bounds.Width);
                uIElement.SetCurrentValue(FrameworkElement.HeightProperty, bounds.Height);
            });
        }

        public void RemoveOverlay(Guid overlayId)
        {
            // The id leaves overlayIds only when an element with that id is found on the canvas.
            this.UpdateOverlayElement(overlayId, delegate(UIElement element)
            {
                lock (this.overlayIds)
                {
                    this.overlayIds.Remove(overlayId);
                }

                this.canvas.Children.Remove(element);
            });
        }

        public void ResizeOverlay(Guid overlayId, global::System.Windows.Size size)
        {
            this.UpdateOverlayElement(overlayId, delegate(UIElement element)
            {
                element.SetCurrentValue(FrameworkElement.WidthProperty, size.Width);
                element.SetCurrentValue(FrameworkElement.HeightProperty, size.Height);
            });
        }

        public void MoveOverlay(Guid overlayId, global::System.Windows.Point position)
        {
            this.UpdateOverlayElement(overlayId, delegate(UIElement element)
            {
                Canvas.SetLeft(element, position.X);
                Canvas.SetTop(element, position.Y);
            });
        }

        public void UpdateOverlayElement(Guid overlayId, Action<UIElement> callback)
        {
            this.BeginInvokeOnRenderThread(delegate
            {
                // Finds the element by its attached id on the render thread; when nothing matches,
                // the callback is not run.
                if (this.canvas.Children.OfType<UIElement>()
                        .FirstOrDefault(element => OverlayPlacement.GetOverlayId(element) == overlayId) is { } uIElement)
                {
                    callback(uIElement);
                }
            });
        }

        protected override global::System.Windows.Size ArrangeOverride(global::System.Windows.Size finalSize)
        {
            // Reads a copy of overlayIds taken under its lock, since the render thread writes it.
            Guid[] ids;
            lock (this.overlayIds)
            {
                ids = this.overlayIds.ToArray();
            }

            foreach (Guid item in ids)
            {
                // Ids without a registration are skipped.
                if (OverlayPlacement.Registrations.TryGetValue(item, out var value))
                {
                    value.RequestArrange();
                }
            }

            return base.ArrangeOverride(finalSize);
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index == 0)
            {
                return this.hostVisual;
            }

            throw new IndexOutOfRangeException();
        }

        private void BeginInvokeOnRenderThread(Action action)
        {
            // Queues the action without waiting for it; actions queued at the same priority run in
            // order on the render thread.
            this.dispatcher.BeginInvoke(action);
        }

        private void RunRenderThread()
        {
            // dispatcher and canvas are assigned before dispatcherReady is set, which the
            // constructor waits for.
            this.dispatcher = Dispatcher.CurrentDispatcher;
            // The presentation source connects this thread's visual tree to the HostVisual in the
            // UI thread's tree.
            VisualTargetPresentationSource visualTargetPresentationSource = new VisualTargetPresentationSource(this.hostVisual);
            this.canvas = new Canvas();
            this.dispatcherReady.Set();
            visualTargetPresentationSource.RootVisual = this.canvas;
            // Processes queued overlay work until this dispatcher shuts down, after which the
            // presentation source is disposed.
            Dispatcher.Run();
            visualTargetPresentationSource.Dispose();
        }
    }
}
