/*
 * Shares two keyboard and mouse event sources, one from the global factory and one from the app
 * factory, among any number of Rx subscribers. Each is a RefCountedHookSource that builds a
 * HookInstance on the first subscription, gives that same IKeyboardMouseEvents to every later
 * subscriber, and disposes it when the last subscription ends. Subscribing and disposing are moved
 * onto the given scheduler, because a HookInstance refuses cleanup on any thread but its
 * creator's. Each source's IsActive flag is copied into a public change-notifying property through
 * a static Binder.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PInvoke;
using PropertyBinder;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class KeyboardMouseHookService : DisposableReactiveObject, IKeyboardMouseHookService
{
    private static readonly IFluentLog Log = typeof(KeyboardMouseHookService).PrepareLogger();

    private static readonly Binder<KeyboardMouseHookService> Binder = new();

    private readonly RefCountedHookSource systemHook;
    private readonly RefCountedHookSource appHook;
    private readonly IObservable<IKeyboardMouseEvents> system;
    private readonly IObservable<IKeyboardMouseEvents> application;

    private bool systemHookIsActive;
    private bool appHookIsActive;

    static KeyboardMouseHookService()
    {
        // The binding rules are declared once per type. Binder.Attach in the constructor applies
        // them to each instance.
        Binder.Bind(x => x.systemHook.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.appHook.IsActive).To(x => x.AppHookIsActive);
    }

    internal KeyboardMouseHookService(
        IFactory<IKeyboardMouseEvents> createGlobalEvents,
        IFactory<IKeyboardMouseEvents> createAppEvents, 
        IScheduler scheduler)
    {
        // The name is used only in log lines and in ToString output. AddTo(Anchors) ties the
        // source's lifetime to the service.
        systemHook = new RefCountedHookSource(() => new HookInstance("XInputHookEngine.System", createGlobalEvents)).AddTo(Anchors);
        // SubscribeOn runs both the subscribe callback, which may create the hook, and the later
        // disposal, which may destroy it, on the scheduler. With a single-thread scheduler,
        // creation and cleanup then happen on the same thread, as HookInstance demands.
        system = systemHook.Source.SubscribeOn(scheduler);
        
        appHook = new RefCountedHookSource(() => new HookInstance("XInputHookEngine.App", createAppEvents)).AddTo(Anchors);
        application = appHook.Source.SubscribeOn(scheduler);
        // This is attached only after both sources exist, since the bound expressions read
        // systemHook and appHook.
        Binder.Attach(this).AddTo(Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System => system;

    public IObservable<IKeyboardMouseEvents> Application => application;

    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        private set => RaiseAndSetIfChanged(ref systemHookIsActive, value);
    }

    public bool AppHookIsActive
    {
        get => appHookIsActive;
        private set => RaiseAndSetIfChanged(ref appHookIsActive, value);
    }

    private sealed class RefCountedHookSource : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(RefCountedHookSource).PrepareLogger();
        /// <summary>
        /// Guards refCount, childItem and IsActive against subscriptions and disposals that run at
        /// the same time.
        /// </summary>
        private readonly object Sync = new();

        private readonly Func<HookInstance> childSession;
        private HookInstance childItem;

        private int refCount;
        private readonly IObservable<IKeyboardMouseEvents> source;
        private bool isActive;

        public RefCountedHookSource(Func<HookInstance> createSession)
        {
            childSession = createSession;
            // Each subscription emits exactly one value, the shared child's events source, and
            // never completes. The hook stays alive until the subscriber disposes it.
            source = Observable.Create<IKeyboardMouseEvents>(observer =>
            {
                var disposable = new CompositeDisposable();
                // Disposed is registered first, so disposing the returned subscription lowers the
                // count once, matching the increment below.
                Disposable.Create(Disposed).AddTo(disposable);
                lock (Sync)
                {
                    Log.Info($"Ref count: {refCount} -> {refCount + 1}");
                    refCount += 1;
                    // Only the 0 -> 1 transition creates a child. A second subscriber goes 1 -> 2
                    // and reuses the existing one.
                    if (childItem == null)
                    {
                        Log.Info("Creating child");
                        childItem = childSession();
                        Log.Info($"Child created: {childItem}");
                    }

                    // Catches a factory delegate that returned null.
                    if (childItem == null)
                    {
                        throw new InvalidOperationException("Child session didn't yet initialized");
                    }

                    observer.OnNext(childItem.Source);
                    // This is set on every subscription, but RaiseAndSetIfChanged only notifies
                    // when the value actually changes, so only the first subscription raises a
                    // notification.
                    IsActive = true;
                }

                return disposable;
            });
        }

        public int RefCount => refCount;

        public IObservable<IKeyboardMouseEvents> Source => source;

        public bool IsActive
        {
            get => isActive;
            private set => RaiseAndSetIfChanged(ref isActive, value);
        }

        /// <summary>
        /// With two subscribers, the first disposal goes 2 -&gt; 1 and keeps the child. The second
        /// goes 1 -&gt; 0, disposes the child, clears it so the next subscription builds a fresh
        /// one, and drops IsActive to false.
        /// </summary>
        private void Disposed()
        {
            lock (Sync)
            {
                Log.Info($"Refcount: {refCount} -> {refCount - 1}");
                refCount -= 1;
                if (refCount > 0)
                {
                    Log.Info($"Keeping child session alive, refcount: {refCount}, child session: {childItem}");
                    return;
                }

                if (childItem == null)
                {
                    throw new InvalidOperationException("Child session is null");
                }
                Log.Info($"Removing child session {childItem}");
                childItem.Dispose();
                childItem = null;
                IsActive = false;
            }
        }
    }

    private sealed class HookInstance : DisposableReactiveObject
    {
        /// <summary>
        /// Shared by every HookInstance. Interlocked.Increment gives each instance a distinct id
        /// starting at 1, even when instances are created concurrently.
        /// </summary>
        private static long instanceIdGenerator;
        
        private readonly int callerThread;
        private readonly string Name;
        private readonly IKeyboardMouseEvents source;
        private readonly long instanceId = Interlocked.Increment(ref instanceIdGenerator);

        public HookInstance(string name, IFactory<IKeyboardMouseEvents> createEventsDelegate)
        {
            Log.Info($"[Session] Creating new session {this}");
            Name = name;
            // The creating thread's native id is recorded so DisposeSessionSync can require
            // cleanup on that same thread.
            callerThread = Kernel32.GetCurrentThreadId();
            source = CreateGlobalEventsSource(name, createEventsDelegate);
            Log.Info($"[Session][{this}] Created new session, thread: {callerThread}");
            // Registering cleanup in Anchors ties DisposeSessionSync to this instance's disposal,
            // which RefCountedHookSource triggers through childItem.Dispose.
            Disposable.Create(DisposeSessionSync).AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source => source;

        private static IKeyboardMouseEvents CreateGlobalEventsSource(string name, IFactory<IKeyboardMouseEvents> createEventsDelegate)
        {
            Log.Info($"Creating {name} hook");
            var result = default(IKeyboardMouseEvents);
            Log.Info($"Creating {name} hook using {nameof(createEventsDelegate)}...");
            result = createEventsDelegate.Create();
            Log.Info($"Creating {name} hook using {nameof(createEventsDelegate)} completed: {result}");
            return result;
        }

        /// <summary>
        /// The id, name and source appear wherever the instance is interpolated into a log message.
        /// </summary>
        protected override void FormatToString(ToStringBuilder buffer)
        {
            base.FormatToString(buffer);
            buffer.Append("Instance");
            buffer.AppendParameter("instanceId", instanceId);
            buffer.AppendParameter("name", Name);
            buffer.AppendParameter("source", Source);
        }

        private void DisposeSessionSync()
        {
            Log.Info($"Trying to cleanup session {this}");
            var currentThreadId = Kernel32.GetCurrentThreadId();
            // On a different thread this throws before disposing the events source, which is why
            // the service routes subscriptions through a scheduler.
            if (currentThreadId != callerThread)
            {
                Log.Warn($"[Session] Switch caller thread to {callerThread}, current: {currentThreadId}");
                throw new InvalidOperationException($"[Session] Session {this} must be cleaned up in caller thread {callerThread}, current: {currentThreadId}");
            }
            Source.Dispose();
            Log.Info($"[Session] Cleaned up session {this}");
        }
    }
}
