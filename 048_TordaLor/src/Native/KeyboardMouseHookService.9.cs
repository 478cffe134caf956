/*
 * Shares keyboard and mouse hooks among subscribers through two reference-counted holders, one for
 * the system hook and one for the application hook. A holder creates its hook through the given
 * factory on the first subscription and disposes it when the last subscription ends. Each
 * subscription to System or Application runs on the supplied scheduler, receives the current hook
 * object once and keeps it alive until disposed. A static property binder mirrors each holder's
 * IsActive flag onto SystemHookIsActive or AppHookIsActive, raising change notifications. A hook
 * must be disposed on the thread that created it; the wrapper throws otherwise.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using WindowsHook;

namespace TordaLor.Native;

/// <summary>
/// Both holders and the binder attachment are added to Anchors, so disposing the service tears them
/// down together.
/// </summary>
internal sealed class KeyboardMouseHookService : DisposableReactiveObject,
    IHookEventSource
{
    /// <summary>
    /// Static so the bindings are declared once per type; each instance joins them in the
    /// constructor through Attach.
    /// </summary>
    private static readonly PropertyBinder.Binder<KeyboardMouseHookService> Binder;
    private static readonly TordaLor.Logging.IFluentLog Log;
    private readonly KeyboardMouseHookService.RefCountedHookEvents systemHookEvents;
    private readonly KeyboardMouseHookService.RefCountedHookEvents appHookEvents;
    private readonly IObservable<IKeyboardMouseEvents> systemEvents;
    private readonly IObservable<IKeyboardMouseEvents> appEvents;
    private bool systemHookIsActive;
    private bool appHookIsActive;

    static KeyboardMouseHookService()
    {
        KeyboardMouseHookService.Log = TypeExtensions.PrepareLogger(typeof(KeyboardMouseHookService), null);
        KeyboardMouseHookService.Binder = new PropertyBinder.Binder<KeyboardMouseHookService>();
        // Whenever a holder's IsActive changes, the bound property below is set, and its setter
        // raises PropertyChanged only when the value really changes.
        KeyboardMouseHookService.Binder.Bind(x => x.appHookEvents.IsActive).To(x => x.AppHookIsActive);
        KeyboardMouseHookService.Binder.Bind(x => x.systemHookEvents.IsActive).To(x => x.SystemHookIsActive);
    }

    internal KeyboardMouseHookService(
        IFactory<IKeyboardMouseEvents> system,
        IFactory<IKeyboardMouseEvents> application,
        IScheduler scheduler)
    {
        // The factory lambdas are not run here; a wrapper and its hook are created only when a
        // subscription reaches a holder with no instance.
        systemHookEvents = new KeyboardMouseHookService.RefCountedHookEvents(() => new KeyboardMouseHookService.KeyboardMouseEventsWrapper("System", system)).AddTo(base.Anchors);
        appHookEvents = new KeyboardMouseHookService.RefCountedHookEvents(() => new KeyboardMouseHookService.KeyboardMouseEventsWrapper("App", application)).AddTo(base.Anchors);
        // SubscribeOn runs both the subscribe call and the disposal of the subscription on the
        // scheduler, so hook creation and teardown happen there, which TerminateHook requires to
        // be the same thread.
        systemEvents = systemHookEvents.Source.SubscribeOn(scheduler);
        appEvents = appHookEvents.Source.SubscribeOn(scheduler);
        // Attached last, after both holders exist, because the bindings read their IsActive paths.
        KeyboardMouseHookService.Binder.Attach(this).AddTo(base.Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System
    {
        get
        {
            return systemEvents;
        }
    }

    public IObservable<IKeyboardMouseEvents> Application
    {
        get
        {
            return appEvents;
        }
    }

    public bool SystemHookIsActive
    {
        get
        {
            return systemHookIsActive;
        }
        private set
        {
            if (systemHookIsActive == value)
            {
                return;
            }
            else
            {
                systemHookIsActive = value;
                RaisePropertyChanged("SystemHookIsActive");
                return;
            }
        }
    }

    public bool AppHookIsActive
    {
        get
        {
            return appHookIsActive;
        }
        private set
        {
            if (appHookIsActive == value)
            {
                return;
            }
            else
            {
                appHookIsActive = value;
                RaisePropertyChanged("AppHookIsActive");
                return;
            }
        }
    }

    /// <summary>
    /// Keeps at most one wrapper alive while refCount is above zero; instance and refCount are read
    /// and changed only under gate.
    /// </summary>
    private sealed class RefCountedHookEvents
        : DisposableReactiveObject
    {
        private static readonly TordaLor.Logging.IFluentLog Log;
        private readonly Func<KeyboardMouseHookService.KeyboardMouseEventsWrapper> factory;
        private readonly object gate;
        private KeyboardMouseHookService.KeyboardMouseEventsWrapper instance;
        /// <summary>
        /// Number of live subscriptions to source; zero means no instance is held.
        /// </summary>
        private int refCount;
        private readonly IObservable<IKeyboardMouseEvents> source;
        private bool isActive;

        static RefCountedHookEvents()
        {
            KeyboardMouseHookService.RefCountedHookEvents.Log = TordaLor.Scaffolding.TypeExtensions.PrepareLogger(typeof(KeyboardMouseHookService.RefCountedHookEvents), null);
        }

        public RefCountedHookEvents(Func<KeyboardMouseHookService.KeyboardMouseEventsWrapper> factory)
        {
            gate = new object();
            this.factory = factory;
            // Observable.Create calls SubscribeObserver once per subscriber, so every subscription
            // is counted separately.
            source = Observable.Create<IKeyboardMouseEvents>(SubscribeObserver);
        }

        public int RefCount
        {
            get
            {
                return refCount;
            }
        }

        public IObservable<IKeyboardMouseEvents> Source
        {
            get
            {
                return source;
            }
        }

        public bool IsActive
        {
            get
            {
                return isActive;
            }
            private set
            {
                if (isActive == value)
                {
                    return;
                }
                else
                {
                    isActive = value;
                    RaisePropertyChanged("IsActive");
                    return;
                }
            }
        }

        /// <summary>
        /// Emits the shared hook object once and never completes, so a subscriber keeps the hook
        /// alive only by holding the returned subscription. Example: the first subscribe raises
        /// refCount from 0 to 1 and creates the wrapper; a second reuses it and raises refCount to
        /// 2.
        /// </summary>
        private IDisposable SubscribeObserver(IObserver<IKeyboardMouseEvents> observer)
        {
            var anchors = new CompositeDisposable();
            // Registered before the lock so that disposing the returned subscription always runs
            // ReleaseSubscription. The count is raised only once the instance exists, so a factory
            // that throws or returns null leaves it unchanged.
            Disposable.Create(ReleaseSubscription).AddTo(anchors);
            lock (gate)
            {
                // Only the first subscription after a full release calls the factory; later ones
                // reuse the same wrapper.
                if (instance == null)
                {
                    KeyboardMouseHookService.RefCountedHookEvents.Log.Info("[SERVICE] Attaching instance");
                    instance = factory();
                    KeyboardMouseHookService.RefCountedHookEvents.Log.Info($"[SERVICE] Attached instance: {instance}");
                }
                if (instance == null)
                {
                    throw new InvalidOperationException("NULL instance");
                }
                refCount = refCount + 1;
                KeyboardMouseHookService.RefCountedHookEvents.Log.Info($"[{nameof(KeyboardMouseHookService)}] Subscribe called, refCount {refCount - 1} => {refCount}");
                // OnNext runs inside the lock, so observer code finishes before IsActive is set
                // and before another subscribe or release can proceed.
                observer.OnNext(instance.Source);
                IsActive = true;
            }
            return anchors;
        }

        /// <summary>
        /// Continuing the example: disposing one of two subscriptions lowers refCount from 2 to 1
        /// and returns early. Disposing the last lowers it from 1 to 0, clears IsActive, disposes
        /// the wrapper and sets instance to null, so the next subscription builds a new wrapper.
        /// </summary>
        private void ReleaseSubscription()
        {
            int remainingRefCount;
            lock (gate)
            {
                KeyboardMouseHookService.RefCountedHookEvents.Log.Info($"[{nameof(KeyboardMouseHookService)}] Unsubscribed from {refCount}, instance: {instance}");
                remainingRefCount = refCount - 1;
                refCount = remainingRefCount;
                KeyboardMouseHookService.RefCountedHookEvents.Log.Info($"[{nameof(KeyboardMouseHookService)}] Unsubscribe called, refCount {refCount + 1} => {refCount}");
                if (remainingRefCount > 0)
                {
                    return;
                }
                else
                {
                    if (instance == null)
                    {
                        throw new InvalidOperationException("NULL instance");
                    }
                    KeyboardMouseHookService.RefCountedHookEvents.Log.Info($"[SERVICE] Disposing hook service instance: {instance}");
                }
                // Cleared before Dispose, so the bound properties report inactive as the hook goes
                // away.
                IsActive = false;
                instance.Dispose();
                instance = null;
            }
        }
    }

    private sealed class KeyboardMouseEventsWrapper
        : DisposableReactiveObject
    {
        /// <summary>
        /// Shared by all wrappers of both holders. Ids run 1, 2, 3 in creation order, so a wrapper
        /// rebuilt after a full release shows a new id in the logs.
        /// </summary>
        private static long instanceCounter;
        /// <summary>
        /// Thread that built the hook; TerminateHook compares the disposing thread against it.
        /// </summary>
        private readonly int sourceThreadId;
        private readonly string source;
        private readonly IKeyboardMouseEvents hook;
        private readonly long id = Interlocked.Increment(ref instanceCounter);

        public KeyboardMouseEventsWrapper(string source, IFactory<IKeyboardMouseEvents> factory)
        {
            KeyboardMouseHookService.Log.Info($"[{this}] constructor");
            // Registered first so that disposing the wrapper's Anchors runs TerminateHook, which
            // disposes the hook.
            Disposable.Create(TerminateHook).AddTo(Anchors);
            sourceThreadId = Kernel32.GetCurrentThreadId();
            {
                this.source = source;
                hook = CreateHook(source, factory);
                KeyboardMouseHookService.Log.Info($"[{this}] sourceThreadId {sourceThreadId}");
            }
        }

        public IKeyboardMouseEvents Source
        {
            get
            {
                return hook;
            }
        }

        private static IKeyboardMouseEvents CreateHook(
            string source,
            IFactory<IKeyboardMouseEvents> factory)
        {
            KeyboardMouseHookService.Log.Info("[INSTANCE] [" + source + "] Creating hook instance...");
            KeyboardMouseHookService.Log.Info($"[INSTANCE] [{source}] Invoking {nameof(factory)}...");
            var hook = factory.Create();
            KeyboardMouseHookService.Log.Info($"[INSTANCE] [{source}] Created hook instance via {nameof(factory)}: {hook}");
            return hook;
        }

        /// <summary>
        /// Log lines show the source label, the hook and the id, which tell the system and app
        /// wrappers and their successive instances apart.
        /// </summary>
        protected override void FormatToString(ToStringBuilder sb)
        {
            base.FormatToString(sb);
            sb.AppendParameter("Source", source);
            sb.AppendParameter("Hook", Source);
            sb.Append(", ");
            sb.AppendParameter("Id", id);
        }

        private void TerminateHook()
        {
            KeyboardMouseHookService.Log.Info($"[{this}] Scheduled terminate");
            var terminateThreadId = Kernel32.GetCurrentThreadId();
            // Disposal on a different thread logs a warning and throws InvalidOperationException
            // without disposing the hook, so wrappers must be disposed on their creating thread.
            if (terminateThreadId == sourceThreadId)
            {
                Source.Dispose();
                KeyboardMouseHookService.Log.Info($"[{this}] Terminated");
                return;
            }
            else
            {
                KeyboardMouseHookService.Log.Warn($"Source thread id differs from termination thread id: {sourceThreadId} != {terminateThreadId}");
                throw new InvalidOperationException($"[{this}] TERMINATE: SourceThreadId {sourceThreadId} != {terminateThreadId}");
            }
        }
    }
}
