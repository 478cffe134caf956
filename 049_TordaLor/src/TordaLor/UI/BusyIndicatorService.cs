/*
 * Draws busy-indicator content for WPF elements on a separate STA thread with its own dispatcher,
 * and shows it over the main window through a HostVisual inside an adorner. RegisterListener
 * creates an ElementEventListener keyed by a new Guid, and that listener reacts to Loaded,
 * IsVisible and SizeChanged weak events. When its owner is both loaded and visible, UpdateHandlers
 * finds or creates the shared BusyIndicatorAdorner and asks it to build the factory's content at
 * the owner's bounds. It also records the id under the owner in RegisteredAdorners, and hiding the
 * owner removes the content again. Every change to indicator visuals is queued to the indicator
 * dispatcher, so public calls return before the change takes effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using TordaLor.Scaffolding;
using TordaLor.Scaffolding.WPF;

namespace TordaLor.UI {
    internal static partial class BusyIndicatorService {
        /// <summary>
        /// Ids whose indicator is currently shown, grouped by owning element; UpdateHandlers adds
        /// entries, DisposeHandlers removes them, and ArrangeAt and OnAttachedToFolder read them to
        /// move or resize all indicators of one element.
        /// </summary>
        private static readonly Dictionary<FrameworkElement, List<Guid>> RegisteredAdorners = new();
        /// <summary>
        /// Every listener created by RegisterListener, kept until UnregisterListener;
        /// ArrangeOverride uses it to get from a shown id back to the listener of its owner.
        /// </summary>
        private static readonly Dictionary<Guid, ElementEventListener> RegisteredAdornersById = new();

        /// <summary>
        /// Tags each indicator visual with its listener id so ChangeVisualContent can find that
        /// visual among the canvas children.
        /// </summary>
        private static readonly DependencyPropertyKey GuidPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("Guid", typeof(Guid), typeof(BusyIndicatorService),
                new UIPropertyMetadata(default(Guid)));

        private static readonly DependencyProperty GuidProperty = GuidPropertyKey.DependencyProperty;

        /// <summary>
        /// Caches the adorner on the ancestor it was created for, so later lookups from elements
        /// under that ancestor reuse one adorner and its single indicator thread.
        /// </summary>
        private static readonly DependencyPropertyKey AdornerHostPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("AdornerHost", typeof(Adorner), typeof(BusyIndicatorService),
                new UIPropertyMetadata(default(Adorner)));

        private static readonly DependencyProperty AdornerHostProperty = AdornerHostPropertyKey.DependencyProperty;

        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        private static Guid GetGuid(UIElement element)
        {
            return (Guid) element.GetValue(GuidProperty);
        }

        private static void SetGuid(UIElement element, Guid value)
        {
            element.SetValue(GuidPropertyKey, value);
        }

        [AttachedPropertyBrowsableForType(typeof(UIElement))]
        private static BusyIndicatorAdorner GetAdornerHost(UIElement element)
        {
            return (BusyIndicatorAdorner) element.GetValue(AdornerHostProperty);
        }

        private static void SetAdornerHost(UIElement element, BusyIndicatorAdorner value)
        {
            element.SetValue(AdornerHostPropertyKey, value);
        }

        /// <summary>
        /// Takes the last UIElement yielded by VisualAncestors; every path in the loop returns, so
        /// the loop body runs at most once. Without a cached adorner, the first AdornerDecorator
        /// below that ancestor is used, and the result is null when there is no ancestor, no
        /// decorator, or a decorator without a child.
        /// </summary>
        private static BusyIndicatorAdorner FindOrCreateAdorner(UIElement element)
        {
            var parent = element.VisualAncestors().OfType<UIElement> ().LastOrDefault();
            while (parent != null)
            {
                // Search for parent adorner
                var parentAdorner = GetAdornerHost(parent);
                if (parentAdorner != null)
                {
                    return parentAdorner;
                }

                var adornerDecorator = parent.VisualDescendants().OfType<AdornerDecorator>().FirstOrDefault();
                if (adornerDecorator?.Child == null)
                {
                    return null;
                }

                // Constructing the adorner starts its indicator thread and blocks until that
                // thread has its dispatcher and canvas.
                parentAdorner = new BusyIndicatorAdorner(adornerDecorator.Child);
                if (adornerDecorator is BusyAdornerDecorator busyAdornerDecorator)
                {
                    busyAdornerDecorator.BusyIndicatorHost = parentAdorner;
                }
                else
                {
                    adornerDecorator.AdornerLayer.Add(parentAdorner);
                }

                SetAdornerHost(parent, parentAdorner);
                return parentAdorner;
            }

            return null;
        }
        
        /// <summary>
        /// Only creates and stores the listener; the returned id is the key later passed to
        /// UnregisterListener and RunOnBusyElement.
        /// </summary>
        public static Guid RegisterListener(FrameworkElement element, Func<UIElement> contentFactory)
        {
            var guid = Guid.NewGuid();
            RegisteredAdornersById[guid] = new ElementEventListener(element, contentFactory, guid);
            return guid;
        }

        public static void UnregisterListener(FrameworkElement element, Guid guid)
        {
            // An unknown or already removed id is ignored, so repeated calls are harmless.
            if (!RegisteredAdornersById.TryGetValue(guid, out var adornerDescriptor))
            {
                return;
            }
            adornerDescriptor.Dispose();
            // Once removed, ArrangeOverride no longer invalidates this listener's owner.
            RegisteredAdornersById.Remove(guid);
        }

        /// <summary>
        /// Positions are Canvas.Left and Canvas.Top on the indicator canvas. Nothing happens when
        /// no adorner can be found or the element has no shown indicators, and the moves run later
        /// on the indicator thread.
        /// </summary>
        public static void ArrangeAt(FrameworkElement element, Point pos)
        {
            var adorner = FindOrCreateAdorner(element);
            if (adorner == null)
            {
                return;
            }

            if (!RegisteredAdorners.TryGetValue(element, out var adorners))
            {
                return;
            }
            
            foreach (var guid in adorners)
            {
                adorner.ArrangeAt(guid, pos);
            }
        }
        
        /// <summary>
        /// update runs later on the indicator thread, and only if a visual with that id is still on
        /// the canvas, so it must touch only objects owned by that thread, such as the visual it
        /// receives.
        /// </summary>
        public static void RunOnBusyElement(FrameworkElement element, Guid guid, Action<UIElement> update)
        {
            var adorner = FindOrCreateAdorner(element);
            if (adorner == null)
            {
                return;
            }
            adorner.ChangeVisualContent(guid, update);
        }

        /// <summary>
        /// Runs on SizeChanged of an owner and resizes each of its shown indicators to the new
        /// RenderSize while leaving their position alone; e.g. an owner growing from 100x40 to
        /// 150x40 gets an indicator 150 wide at the same Left.
        /// </summary>
        private static void OnAttachedToFolder(object dependencyObject)
        {
            var element = dependencyObject as FrameworkElement;

            var adorner = FindOrCreateAdorner(element);
            if (element == null || adorner == null)
            {
                return;
            }

            var renderSize = element.RenderSize;
            foreach (var guid in RegisteredAdorners[element])
            {
                adorner.ArrangeAt(guid, renderSize);
            }
        }
        
        private partial class ElementEventListener : IWeakEventListener
        {
            private readonly Func<UIElement> contentFactory;
            private readonly Guid id;
            private readonly FrameworkElement owner;

            public ElementEventListener(FrameworkElement owner, Func<UIElement> contentFactory, Guid id)
            {
                this.contentFactory = contentFactory;
                this.id = id;
                this.owner = owner;
            }

            /// <summary>
            /// Dispatches on the manager type and returns true when handled; events from any other
            /// manager return false.
            /// </summary>
            bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
            {
                if (managerType == typeof(IsVisibleWeakEventManager))
                {
                    // The IsVisible manager delivers EventArgs<bool> carrying the owner's new
                    // IsVisible value.
                    var visibilityChangedEventArgs = (EventArgs<bool>) e;
                    HandleOwnerVisibilityChanged(visibilityChangedEventArgs);
                    return true;
                }

                if (managerType == typeof(SizeChangedWeakEventManager))
                {
                    // sender is the owner whose size changed.
                    OnAttachedToFolder(sender);
                    return true;
                }

                if (managerType == typeof(LoadedWeakEventManager))
                {
                    HandleOwnerLoaded();
                    return true;
                }

                return false;
            }

            private void HandleOwnerLoaded()
            {
                // When the owner loads while hidden, the later visibility change shows the
                // indicator instead.
                if (owner.IsVisible)
                {
                    UpdateHandlers();
                }
            }

            /// <summary>
            /// Together with HandleOwnerLoaded this shows the indicator only while the owner is
            /// both loaded and visible. Hiding stops size tracking before the indicator is removed.
            /// </summary>
            private void HandleOwnerVisibilityChanged(EventArgs<bool> eventArgs)
            {
                var value = eventArgs.Value;
                if (!value)
                {
                    WeakEventManagerBase<SizeChangedWeakEventManager, FrameworkElement>.RemoveListener(owner, this);  
                    DisposeHandlers();
                }
                else if (owner.IsLoaded)
                {
                    UpdateHandlers();
                }
            }

            /// <summary>
            /// Called on the main UI thread from the adorner's ArrangeOverride for each shown id.
            /// </summary>
            public void InvalidateArrange2()
            {
                owner.InvalidateArrange();
            }

            /// <summary>
            /// The break makes the loop run at most once, and it does not run when the owner has no
            /// UIElement ancestor, in which case nothing is shown or recorded.
            /// </summary>
            private void UpdateHandlers()
            {
                var adorner = FindOrCreateAdorner(owner);
                var parent = owner.VisualAncestors().OfType<UIElement> ().LastOrDefault();
                while (parent != null)
                {
                    // Owner bounds in ancestor coordinates; e.g. an owner of 100x40 laid out at
                    // (20,30) inside the ancestor gives Rect(20,30,100,40), which is used
                    // unchanged as the indicator's canvas position and size.
                    var visualRect = owner
                        .TransformToAncestor(parent)
                        .TransformBounds(new Rect(owner.RenderSize));
                    // Even without an adorner, the id and the size listener are still recorded
                    // below.
                    if (adorner != null)
                    {
                        adorner.AddOrUpdateChild(contentFactory, id, visualRect);
                    }

                    if (!RegisteredAdorners.TryGetValue(owner, out var parentGuids))
                    {
                        parentGuids = new List<Guid>();
                        RegisteredAdorners.Add(owner, parentGuids);
                    }

                    // From here SizeChanged reaches OnAttachedToFolder through ReceiveWeakEvent.
                    WeakEventManagerBase<SizeChangedWeakEventManager, FrameworkElement>.AddListener(owner, this);

                    parentGuids.Add(id);
                    break;
                }
            }

            /// <summary>
            /// Reverses UpdateHandlers except for the size listener, which
            /// HandleOwnerVisibilityChanged removes; the visual removal itself is queued.
            /// </summary>
            private void DisposeHandlers()
            {
                var adorner = FindOrCreateAdorner(owner);
                if (adorner != null)
                {
                    adorner.RemoveChild(id);
                }
                if (!RegisteredAdorners.TryGetValue(owner, out var parentGuids))
                {
                    return;
                }
                parentGuids.Remove(id);
                // Empty lists are dropped so the dictionary stops holding the owner.
                if (parentGuids.Count == 0)
                {
                    RegisteredAdorners.Remove(owner);
                }
            }
        }

        /// <summary>
        /// Adorner whose only child is a HostVisual whose content, a Canvas holding one child per
        /// id, lives on a background STA thread. Every canvas change goes through InvokeUi, and
        /// registeredVisuals is shared by both threads and only touched under its own lock.
        /// </summary>
        private sealed class BusyIndicatorAdorner : Adorner
        {
            private readonly HashSet<Guid> registeredVisuals = new();
            private readonly Thread uiThread;
            private readonly HostVisual host;
            private readonly AutoResetEvent hostInitializedMutex;
            private Dispatcher visualDispatcher;
            private Canvas canvasHost;

            public BusyIndicatorAdorner(UIElement element) : base(element)
            {
                host = new HostVisual();
                AddVisualChild(host);
                uiThread = new Thread(CreateVisualHost);
                // WPF objects require an STA thread.
                uiThread.SetApartmentState(ApartmentState.STA);
                // A background thread does not keep the process alive when the application exits.
                uiThread.IsBackground = true;
                hostInitializedMutex = new AutoResetEvent(initialState: false);
                uiThread.Start();
                // Waits until CreateVisualHost has assigned visualDispatcher and canvasHost, so
                // InvokeUi works as soon as the constructor returns.
                hostInitializedMutex.WaitOne();
                // CreateVisualHost does not touch the event after setting it, so disposing here is
                // fine.
                hostInitializedMutex.Dispose();
            }

            /// <summary>
            /// The host is the only logical and visual child; GetVisualChild accepts index 0 only.
            /// </summary>
            protected override IEnumerator LogicalChildren
            {
                get { yield return host; }
            }

            protected override int VisualChildrenCount => 1;

            /// <summary>
            /// Runs on the main UI thread, and each arrange pass of the adorner invalidates the
            /// arrange of every owner with a shown indicator. The lock is needed because the
            /// indicator thread adds and removes ids.
            /// </summary>
            protected override Size ArrangeOverride(Size finalSize)
            {
                lock (registeredVisuals)
                {
                    foreach (var registeredVisual in registeredVisuals)
                    {
                        if (RegisteredAdornersById.TryGetValue(registeredVisual, out var adornerDescriptor))
                        {
                            adornerDescriptor.InvalidateArrange2();
                        }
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

                return host;
            }

            /// <summary>
            /// An id already in the set is left as it is, neither rebuilt, moved nor resized. The
            /// id is claimed under the lock before building, so two queued adds for one id produce
            /// one visual, and the factory runs on the indicator thread, so its element belongs to
            /// that thread.
            /// </summary>
            public void AddOrUpdateChild(Func<UIElement> contentBuilder, Guid id, Rect arrangement)
            {
                InvokeUi(() =>
                {
                    lock (registeredVisuals)
                    {
                        if (!registeredVisuals.Add(id))
                        {
                            return;
                        }
                    }
                    var visual = contentBuilder();
                    visual.SetCurrentValue(FrameworkElement.WidthProperty, arrangement.Width);
                    visual.SetCurrentValue(FrameworkElement.HeightProperty, arrangement.Height);
                    Canvas.SetLeft(visual, arrangement.X);
                    Canvas.SetTop(visual, arrangement.Y);
                    SetGuid(visual, id);
                    canvasHost.Children.Add(visual);
                });
            }

            public void RemoveChild(Guid id)
            {
                // If no visual with this id is found, the update is skipped and the id stays in
                // registeredVisuals.
                ChangeVisualContent(id, control =>
                {
                    lock (registeredVisuals)
                    {
                        registeredVisuals.Remove(id);
                    }
                    canvasHost.Children.Remove(control);
                });
            }
            
            /// <summary>
            /// Changes position only; size stays as set before.
            /// </summary>
            public void ArrangeAt(Guid id, Point pos)
            {
                ChangeVisualContent(id, control =>
                {
                    Canvas.SetLeft(control, pos.X);
                    Canvas.SetTop(control, pos.Y);
                });
            }

            /// <summary>
            /// Changes size only; position stays as set before.
            /// </summary>
            public void ArrangeAt(Guid id, Size size)
            {
                ChangeVisualContent(id, control =>
                {
                    control.SetCurrentValue(FrameworkElement.WidthProperty, size.Width);
                    control.SetCurrentValue(FrameworkElement.HeightProperty, size.Height);
                });
            }

            public void ChangeVisualContent(Guid id, Action<UIElement> update)
            {
                InvokeUi(() =>
                {
                    // Linear search for the first canvas child tagged with the id; an id that was
                    // never added or is already removed skips the update.
                    var control = canvasHost.Children.OfType<UIElement>()
                        .FirstOrDefault(x => GetGuid(x) == id);
                    if (control == null)
                    {
                        return;
                    }
                    update(control);
                });
            }

            private void InvokeUi(Action action)
            {
                // Returns without waiting; operations queued at the same priority run in the order
                // queued, so an add queued before an arrange or removal is already done when that
                // runs.
                visualDispatcher.BeginInvoke(action);
            }

            private void CreateVisualHost()
            {
                visualDispatcher = Dispatcher.CurrentDispatcher;
                var presentationSource = new VisualTargetPresentationSource(host);
                canvasHost = new Canvas();
                // Signals before RootVisual is set and before the dispatcher loop starts; queued
                // work cannot run until Dispatcher.Run, by which time the canvas is the root.
                hostInitializedMutex.Set();

                presentationSource.RootVisual = canvasHost;
                // Blocks for the life of this dispatcher; the presentation source is disposed only
                // after the loop ends.
                Dispatcher.Run();
                presentationSource.Dispose();
            }
        }
    }
}
