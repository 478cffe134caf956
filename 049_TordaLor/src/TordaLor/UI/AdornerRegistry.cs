/*
 * Hosts visuals built by caller-supplied factories above their target elements and renders them on
 * a separate dispatcher thread. Register wraps each element in an ElementListener that watches the
 * element's Loaded, IsVisible and SizeChanged weak events. When the element is both loaded and
 * visible, the listener gets the HostAdorner for its root from FindVisualHost and passes it the
 * factory, the id and the element's bounds. Containers maps each element to its rendered ids, so
 * size and position updates reach every visual of that element, and Listeners maps each id back to
 * its listener. Both maps are plain static dictionaries with no locking.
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

namespace TordaLor.UI
{
    internal static partial class AdornerRegistry
    {
        /// <summary>
        /// Maps each element to the ids of the visuals currently rendered for it. Render adds
        /// entries, and RemoveElement drops an element's entry once its list becomes empty.
        /// </summary>
        private static readonly Dictionary<FrameworkElement, List<Guid>> Containers =
            new Dictionary<FrameworkElement, List<Guid>>();

        /// <summary>
        /// Maps each id returned by Register to its listener. HostAdorner.ArrangeOverride looks ids
        /// up here to reach their elements.
        /// </summary>
        private static readonly Dictionary<Guid, ElementListener> Listeners =
            new Dictionary<Guid, ElementListener>();

        private static readonly DependencyPropertyKey VisualIdPropertyInternalKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "VisualIdInternal",
                typeof(Guid),
                typeof(AdornerRegistry),
                new PropertyMetadata(default(Guid)));

        private static readonly DependencyProperty VisualIdPropertyInternal = VisualIdPropertyInternalKey.DependencyProperty;

        /// <summary>
        /// This read-only attached property caches the host on a root element, so FindVisualHost
        /// creates at most one host per root. Only this class holds the key, so only
        /// SetHostInternal writes the value.
        /// </summary>
        private static readonly DependencyPropertyKey VisualHostInternalPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly(
                "HostVisualInternal",
                typeof(Adorner),
                typeof(AdornerRegistry),
                new PropertyMetadata(default(Adorner)));

        private static readonly DependencyProperty VisualHostInternalProperty = VisualHostInternalPropertyKey.DependencyProperty;

        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        private static Guid GetVisualIdInternal(UIElement d)
        {
            return (Guid) d.GetValue(VisualIdPropertyInternal);
        }

        private static void SetVisualIdInternal(UIElement d, Guid value)
        {
            d.SetValue(VisualIdPropertyInternalKey, value);
        }

        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        private static HostAdorner GetVisualHostInternal(UIElement d)
        {
            // The property is typed as Adorner, but its only writer stores a HostAdorner, so the
            // cast holds.
            return (HostAdorner) d.GetValue(VisualHostInternalProperty);
        }

        private static void SetHostInternal(UIElement d, HostAdorner value)
        {
            d.SetValue(VisualHostInternalPropertyKey, value);
        }

        private static HostAdorner FindVisualHost(UIElement element)
        {
            // The last UIElement ancestor is used as the root on which the host is cached.
            var root = element
                       .VisualAncestors()
                       .OfType<UIElement>()
                       .LastOrDefault();

            // With no UIElement ancestor there is nowhere to cache a host, so none is made.
            if (root == null)
            {
                return null;
            }

            var existingHost = GetVisualHostInternal(root);
            if (existingHost != null)
            {
                return existingHost;
            }

            // Only the first AdornerDecorator under the root is used. If there is none, or it has
            // no child to adorn, no host is created, and every caller then skips its work.
            var adornerDecorator = root
                                   .VisualDescendants()
                                   .OfType<AdornerDecorator>()
                                   .FirstOrDefault();

            if (adornerDecorator?.Child == null)
            {
                return null;
            }

            var result = new HostAdorner(adornerDecorator.Child);

            // A BusyAdornerDecorator receives the host through its BusyIndicatorHost property
            // instead of through its adorner layer.
            if (adornerDecorator is BusyAdornerDecorator busyDecorator)
            {
                busyDecorator.BusyIndicatorHost = result;
            }
            else
            {
                adornerDecorator.AdornerLayer.Add(result);
            }

            // Caching the host on the root lets later calls return it at once without searching
            // the tree again.
            SetHostInternal(root, result);

            return result;
        }

        /// <summary>
        /// Each call creates a fresh id, even for the same element, so one element can carry
        /// several visuals. The caller must keep the id to pass to Unregister. The listener's
        /// constructor may render immediately if the element is already visible.
        /// </summary>
        public static Guid Register(FrameworkElement element, Func<UIElement> func)
        {
            var uid = Guid.NewGuid();
            Listeners[uid] = new ElementListener(element, func, uid);
            return uid;
        }

        public static void Unregister(FrameworkElement element, Guid id)
        {
            // An unknown or already removed id is ignored, so a repeated call does nothing.
            if (!Listeners.TryGetValue(id, out var context))
            {
                return;
            }

            context.Detach();
            Listeners.Remove(id);
        }

        /// <summary>
        /// Moves every visual recorded for the element to the given point. Nothing happens when the
        /// element has no host or no rendered visuals.
        /// </summary>
        public static void UpdateAdornerPositions(FrameworkElement element, Point point)
        {
            var host = FindVisualHost(element);

            if (host == null)
            {
                return;
            }

            if (!Containers.TryGetValue(element, out var uids))
            {
                return;
            }

            foreach (var id in uids)
            {
                host.ArrangeChild(id, point);
            }
        }

        /// <summary>
        /// Hands the host a resize action for one visual id. The call is skipped when no host can
        /// be found.
        /// </summary>
        public static void AddAdornerAction(FrameworkElement element, Guid id, Action<UIElement> resizeAction)
        {
            var host = FindVisualHost(element);

            if (host == null)
            {
                return;
            }

            host.SetChildSize(id, resizeAction);
        }

        /// <summary>
        /// Runs on size-changed notifications and pushes the element's new RenderSize to each of
        /// its visuals. The listener subscribes to size changes only after Render has added the
        /// element to Containers, and it unsubscribes before RemoveElement, so the indexer expects
        /// an entry to exist.
        /// </summary>
        private static void SetSizeHandler(object sender)
        {
            if (!(sender is FrameworkElement element))
            {
                return;
            }

            var host = FindVisualHost(element);

            if (host == null)
            {
                return;
            }

            var sizeToApply = element.RenderSize;
            foreach (var id in Containers[element])
            {
                host.SetChildSize(id, sizeToApply);
            }
        }

        /// <summary>
        /// Helper class that hosts Visual child elements.
        /// </summary>
        private sealed partial class HostAdorner : Adorner
        {
            private readonly Thread thread;

            private readonly HashSet<Guid> managedVisuals = new HashSet<Guid>();

            protected override IEnumerator LogicalChildren
            {
                get
                {
                    yield return hostingVissual;
                }
            }

            private readonly HostVisual hostingVissual = new HostVisual();
            private Dispatcher dispatcher;

            private Canvas element;

            /// <summary>
            /// The dispatcher thread signals this once its dispatcher and Canvas exist. The
            /// constructor blocks on it, so BeginInvoke runs only after dispatcher has been
            /// assigned.
            /// </summary>
            private readonly AutoResetEvent dispatcherInitializedEvent = new AutoResetEvent(false);

            public HostAdorner(UIElement adornedElement) : base(adornedElement)
            {
                Panel.SetZIndex(this, int.MaxValue);

                thread = new Thread(StartDispatcher);
                // The HostVisual content gets its own STA thread with its own dispatcher. Because
                // it is a background thread, it does not keep the process alive.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Name = nameof(HostVisual);
                thread.IsBackground = true;
                thread.Start();

                AddLogicalChild(hostingVissual);
                AddVisualChild(hostingVissual);

                // Blocks the calling UI thread until StartDispatcher has set up the dispatcher and
                // the Canvas.
                dispatcherInitializedEvent.WaitOne();
            }

            protected override int VisualChildrenCount => 1;

            /// <summary>
            /// Every layout pass of the host invalidates the arrange of each element whose id is in
            /// managedVisuals. Ids with no listener, for example after Unregister, are skipped.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                foreach (var managedVisual in managedVisuals)
                {
                    if (!Listeners.TryGetValue(managedVisual, out var context))
                    {
                        continue;
                    }

                    context.RequestArrange();
                }

                return base.ArrangeOverride(finalSize);
            }

            /// <summary>
            /// The adorner exposes exactly one visual child, the HostVisual, so any index other
            /// than 0 is rejected.
            /// </summary>
            protected override Visual GetVisualChild(int index)
            {
                if (index != 0)
                {
                    throw new IndexOutOfRangeException();
                }

                return hostingVissual;
            }

            private void BeginInvoke(Action action)
            {
                dispatcher.BeginInvoke(action);
            }

            /// <summary>
            /// Runs on the background thread. The presentation source ties hostingVissual to a
            /// Canvas owned by this thread. The event is set before RootVisual is assigned, so the
            /// constructor can return while the Canvas is still being attached. Dispatcher.Run then
            /// blocks until the dispatcher shuts down, and only after that is the source disposed.
            /// </summary>
            private void StartDispatcher()
            {
                dispatcher = Dispatcher.CurrentDispatcher;

                var source = new VisualTargetPresentationSource(hostingVissual);

                element = new Canvas();

                dispatcherInitializedEvent.Set();

                source.RootVisual = element;

                Dispatcher.Run();

                source.Dispose();
            }
        }

        private partial class ElementListener : IWeakEventListener
        {
            private readonly FrameworkElement element;
            private readonly Func<UIElement> visualFunc;
            private readonly Guid visualId;

            /// <summary>
            /// The weak event managers keep this listener weakly, so the Listeners dictionary is
            /// what keeps it alive. If the element is already visible, it renders at once.
            /// </summary>
            public ElementListener(FrameworkElement element, Func<UIElement> func, Guid visualId)
            {
                this.element = element;
                this.visualId = visualId;
                this.visualFunc = func;

                IsVisibleWeakEventManager.AddListener(element, this);
                LoadedWeakEventManager.AddListener(element, this);

                if (element.IsVisible)
                {
                    Render();
                }
            }

            public bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                if (managerType == typeof(IsVisibleWeakEventManager))
                {
                    var isVisible = (TordaLor.Scaffolding.WPF.EventArgs<bool>)e;
                    if (isVisible.Value)
                    {
                        // A visibility change renders only once the element is loaded. The Loaded
                        // branch below covers the case where loading comes after visibility.
                        if (element.IsLoaded)
                        {
                            Render();
                        }
                    }
                    else
                    {
                        // When the element is hidden, size tracking stops before its visual is
                        // removed.
                        SizeChangedWeakEventManager.RemoveListener(element, this);
                        RemoveElement();
                    }

                    return true;
                }

                if (managerType == typeof(SizeChangedWeakEventManager))
                {
                    AdornerRegistry.SetSizeHandler(sender);
                    return true;
                }

                if (managerType != typeof(LoadedWeakEventManager))
                {
                    return false;
                }

                if (element.IsVisible)
                {
                    Render();
                }

                return true;
            }

            /// <summary>
            /// The bounds are the element's render rectangle mapped into root coordinates. For
            /// example, a 100x20 element offset by (10,30) from the root gives Rect(10,30,100,20).
            /// If no host is found, AddChild is skipped, but the id is still recorded and size
            /// changes are still subscribed.
            /// </summary>
            private void Render()
            {
                var host = AdornerRegistry.FindVisualHost(element);

                var root = element.VisualAncestors()
                                  .OfType<UIElement>()
                                  .LastOrDefault();

                if (root == null)
                {
                    return;
                }

                var relativeBounds = element.TransformToAncestor(root)
                                            .TransformBounds(new Rect(element.RenderSize));

                host?.AddChild(visualFunc, visualId, relativeBounds);

                if (!Containers.TryGetValue(element, out var list))
                {
                    list = new List<Guid>();
                    Containers.Add(element, list);
                }

                SizeChangedWeakEventManager.AddListener(element, this);

                list.Add(visualId);
            }

            /// <summary>
            /// Invalidating the element's arrange queues a new layout pass for it.
            /// </summary>
            public void RequestArrange()
            {
                element.InvalidateArrange();
            }

            /// <summary>
            /// Takes the visual off the host and drops its id. An element's Containers entry
            /// disappears with its last id, so later size or position updates for that element do
            /// nothing.
            /// </summary>
            private void RemoveElement()
            {
                var host = AdornerRegistry.FindVisualHost(element);

                host?.RemoveChild(visualId);

                if (!Containers.TryGetValue(element, out var uids))
                {
                    return;
                }

                uids.Remove(visualId);
                if (uids.Count == 0)
                {
                    Containers.Remove(element);
                }
            }
        }
    }
}
