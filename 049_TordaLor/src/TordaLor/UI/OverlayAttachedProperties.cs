/*
 * Shows overlay content for registered framework elements through one adorner per visual root,
 * whose content is rendered on its own UI thread. RegisterOverlay creates an event listener per
 * id. Once the listener's element is both loaded and visible, it hands the element's bounds and
 * content provider to the root's OverlayAdorner and records the id in usages.
 * TryGetBusyDecoratorHost finds or creates that adorner and caches it on the root visual, so every
 * element under the root shares it. Size changes and position updates go to all ids recorded for
 * an element, and hiding the element removes its ids again.
 */
using System;
using System.Collections;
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

internal static partial class OverlayAttachedProperties
{
    /// <summary>
    /// Ids currently attached for each element. Detach drops an element's entry once its list is
    /// empty, and size changes are sent to every id in the list.
    /// </summary>
    private static readonly Dictionary<FrameworkElement, List<Guid>> usages;
    /// <summary>
    /// Every listener created by RegisterOverlay, keyed by the id it returned, until
    /// UnregisterOverlay releases it. OverlayAdorner also reads it to reach a target from an id.
    /// </summary>
    private static readonly Dictionary<Guid, ElementEventListener> listeners;

    /// <summary>
    /// Setter key of a read-only attached property. SetElementUid writes through it, while
    /// GetElementUid reads UidProperty.
    /// </summary>
    private static readonly DependencyPropertyKey UidKey;

    private static readonly DependencyProperty UidProperty;

    private static readonly DependencyPropertyKey HostWeakReferenceHolderKey;

    private static readonly DependencyProperty HostWeakReferenceHolderProperty;

    [AttachedPropertyBrowsableForType(typeof(UIElement))]
    private static Guid GetElementUid(UIElement element)
    {
        return (Guid) element.GetValue(UidProperty);
    }

    private static void SetElementUid(UIElement element, Guid value)
    {
        element.SetValue(UidKey, value);
    }

    /// <summary>
    /// Holds the shared adorner on the outermost visual ancestor and acts as the per-root cache for
    /// TryGetBusyDecoratorHost.
    /// </summary>
    [AttachedPropertyBrowsableForType(typeof(UIElement))]
    private static OverlayAdorner GetHostWeakReferenceHolder(UIElement element)
    {
        return (OverlayAdorner) element.GetValue(HostWeakReferenceHolderProperty);
    }

    private static void SetHostWeakReferenceHolder(UIElement element, OverlayAdorner value)
    {
        element.SetValue(HostWeakReferenceHolderKey, value);
    }

    /// <summary>
    /// Returns the adorner cached on the outermost UIElement ancestor, or builds one over the child
    /// of the first AdornerDecorator below that ancestor. A BusyAdornerDecorator takes the new
    /// adorner as its BusyIndicatorHost, and any other decorator gets it in its adorner layer.
    /// Returns null when there is no ancestor, no decorator, or a decorator without a child. Every
    /// path inside the loop returns, so its body runs at most once.
    /// </summary>
    private static OverlayAdorner TryGetBusyDecoratorHost(UIElement element)
    {
        var visualParent = element.VisualAncestors().OfType<UIElement>().LastOrDefault();
        while (visualParent != null)
            {
                var host = GetHostWeakReferenceHolder(visualParent);
                if (host != null)
                {
                    return host;
                }
                var adorners = visualParent.VisualDescendants().OfType<AdornerDecorator>().FirstOrDefault();
                if (adorners?.Child == null)
                {
                    return null;
                }
                host = new OverlayAdorner(adorners.Child);
                switch (adorners)
                {
                    case BusyAdornerDecorator busyAdornerDecorator:
                        busyAdornerDecorator.BusyIndicatorHost = host;
                        break;
                    default:
                        adorners.AdornerLayer.Add(host);
                        break;
                }
                SetHostWeakReferenceHolder(visualParent, host);
                return host;
            }

        return null;
    }

    /// <summary>
    /// The returned id is the handle for UnregisterOverlay and InvokeOnOverlayChild, and for the
    /// adorner's child.
    /// </summary>
    public static Guid RegisterOverlay(FrameworkElement element, Func<UIElement?> contentProvider)
    {
        var boundsCalculatorId = Guid.NewGuid();
        listeners[boundsCalculatorId] = new ElementEventListener(element, contentProvider, boundsCalculatorId);
        return boundsCalculatorId;
    }

    /// <summary>
    /// Unknown ids are ignored, so a second call for the same id does nothing.
    /// </summary>
    public static void UnregisterOverlay(FrameworkElement element, Guid id)
    {
        if (!listeners.TryGetValue(id, out var manager))
        {
            return;
        }
        manager.Release();
        listeners.Remove(id);
    }

    /// <summary>
    /// Does nothing unless the element has a shared adorner and an entry in usages. The same extra
    /// top-left margin is passed for each of the element's ids.
    /// </summary>
    public static void UpdateOverlayPositions(FrameworkElement element, Point extraMarginTopLeft)
    {
        var adornerHost = TryGetBusyDecoratorHost(element);
        if (adornerHost == null)
        {
            return;
        }
        if (!usages.TryGetValue(element, out var links))
        {
            return;
        }
        foreach (var boundsCalculatorId in links)
        {
            adornerHost.UpdatePosition(boundsCalculatorId, extraMarginTopLeft);
        }
    }

    public static void InvokeOnOverlayChild(FrameworkElement element, Guid id, Action<UIElement> newProvider)
    {
        var adornerHost = TryGetBusyDecoratorHost(element);
        if (adornerHost == null)
        {
            return;
        }
        adornerHost.UpdateContentProvider(id, newProvider);
    }

    /// <summary>
    /// Receives the sender of a SizeChanged event and pushes that element's new RenderSize to every
    /// overlay id attached to it.
    /// </summary>
    private static void OnSizeChanged(object element)
    {
        var elementAsFE = element as FrameworkElement;
        var adornerHost = TryGetBusyDecoratorHost(elementAsFE!);
        if (adornerHost == null || elementAsFE == null)
        {
            return;
        }
        var renderSize = elementAsFE.RenderSize;
        foreach (var id in usages[elementAsFE])
        {
            adornerHost.UpdateSize(id, renderSize);
        }
    }

    private partial class ElementEventListener : IWeakEventListener
    {
        private readonly Func<UIElement?> provider;
        private readonly Guid id;
        private readonly FrameworkElement target;

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object? sender, EventArgs eventArgs)
        {
            // Dispatches on the manager that raised the event, and returns false for any manager
            // it does not handle.
            if (managerType == typeof(IsVisibleWeakEventManager))
            {
                HandleIsVisibleChanged((EventArgs<bool>) eventArgs);
                return true;
            }

            if (managerType == typeof(SizeChangedWeakEventManager))
            {
                OnSizeChanged(sender!);
                return true;
            }

            if (managerType != typeof(LoadedWeakEventManager))
            {
                return false;
            }

            HandleLoaded();
            return true;
        }

        /// <summary>
        /// Attaching needs the element to be both loaded and visible. Whichever of Loaded and
        /// IsVisible becomes true last triggers Attach.
        /// </summary>
        private void HandleLoaded()
        {
            if (target.IsVisible)
            {
                Attach();
            }
        }

        private void HandleIsVisibleChanged(EventArgs<bool> eventArgs)
        {
            if (!eventArgs.Value)
            {
                // The size subscription is dropped before detaching, so no size update reaches an
                // id that has left the adorner.
                SizeChangedWeakEventManager.RemoveListener(target, this);
                Detach();
            }
            else
            {
                if (!target.IsLoaded)
                {
                    return;
                }
                Attach();
            }
        }

        /// <summary>
        /// Called from OverlayAdorner.ArrangeOverride, so each arrange of the adorner invalidates
        /// the arrange of every target whose id it holds.
        /// </summary>
        public void RequestArrange()
        {
            target.InvalidateArrange();
        }

        private void Attach()
        {
            var adorner = TryGetBusyDecoratorHost(target);
            var rootVisual = target.VisualAncestors().OfType<UIElement>().LastOrDefault();
            if (rootVisual == null)
            {
                return;
            }
            // Element bounds in root coordinates. For example, a 100 by 20 element placed at (30,
            // 40) inside the root gives the rect (30, 40, 100, 20).
            var rect = target
                .TransformToAncestor(rootVisual)
                .TransformBounds(new Rect(target.RenderSize));
            // Without an adorner host, the id is still recorded and size changes are still
            // tracked.
            adorner?.AddChild(provider, id, rect);
            if (!usages.TryGetValue(target, out var list))
            {
                list = new List<Guid>();
                usages.Add(target, list);
            }
            SizeChangedWeakEventManager.AddListener(target, this);
            list.Add(id);
        }

        private void Detach()
        {
            var adorner = TryGetBusyDecoratorHost(target);
            if (adorner != null)
            {
                var id1 = id;
                adorner.RemoveChild(id1);
            }
            if (!usages.TryGetValue(target, out var list))
            {
                return;
            }
            list.Remove(id);
            // The element's entry stays while other ids remain and is removed together with its
            // last id.
            if (list.Count != 0)
            {
                return;
            }
            usages.Remove(target);
        }
    }

    private sealed partial class OverlayAdorner : Adorner
    {
        private readonly Thread thread;
        private Dispatcher dispatcher;
        private Canvas canvas;
        /// <summary>
        /// Overlay ids this adorner holds. Inside this class the set shadows the outer usages
        /// dictionary.
        /// </summary>
        private readonly HashSet<Guid> usages = new();
        /// <summary>
        /// Connects this tree to the worker thread's tree through the
        /// VisualTargetPresentationSource built on that thread.
        /// </summary>
        private readonly HostVisual hostVisual = new();
        private readonly AutoResetEvent threadReadyEvent = new(false);

        /// <summary>
        /// Starts an STA background thread that owns the dispatcher and canvas, and blocks until
        /// that thread has assigned both, so BeginInvoke works as soon as construction ends.
        /// </summary>
        public OverlayAdorner(UIElement element) : base(element)
        {
            Panel.SetZIndex(this, int.MaxValue);
            thread = new Thread(UpdateArrangeThread)
            {
                IsBackground = true,
                Name = @"usage-arrange-thread"
            };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            AddLogicalChild(hostVisual);
            AddVisualChild(hostVisual);
            threadReadyEvent.WaitOne();
        }

        protected override IEnumerator LogicalChildren
        {
            get { yield return hostVisual; }
        }

        /// <summary>
        /// hostVisual is the only logical and visual child. GetVisualChild returns it for index 0
        /// and throws for any other index.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (var usage in usages)
            {
                // Ids without a listener, such as those already passed to UnregisterOverlay, are
                // skipped.
                if (listeners.TryGetValue(usage, out var boundsCalculator))
                {
                    boundsCalculator.RequestArrange();
                }
            }
            return base.ArrangeOverride(finalSize);
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
            {
                throw new IndexOutOfRangeException();
            }
            return hostVisual;
        }

        /// <summary>
        /// Queues work on the worker thread. The canvas was created there and can only be touched
        /// through this dispatcher.
        /// </summary>
        private void BeginInvoke(Action action)
        {
            dispatcher.BeginInvoke(action);
        }

        private void UpdateArrangeThread()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            var source = new VisualTargetPresentationSource(hostVisual);
            canvas = new Canvas();
            // Releases the waiting constructor once dispatcher and canvas are set. The canvas
            // becomes the root of the hosted tree right after.
            threadReadyEvent.Set();
            source.RootVisual = canvas;
            // Pumps messages until the dispatcher shuts down. The presentation source is then
            // disposed on this same thread.
            Dispatcher.Run();
            source.Dispose();
        }
    }
}
