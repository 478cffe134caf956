/*
 * Shares low-level keyboard and mouse hooks among subscribers, with one hook for the whole system
 * and one for the application. Each PendingHook counts subscriptions under a lock. The first
 * subscription builds a HookSession from a factory, later ones receive the same hook, and the last
 * unsubscription disposes it. Subscription is moved onto the given scheduler, and HookSession
 * refuses to dispose its hook from any thread other than the one that created it. Each
 * PendingHook's IsActive flag is mirrored into this object's change-notifying properties.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class KeyboardMouseHook : DisposableReactiveObject, IKeyboardMouseHook
{
    private static readonly Binder<KeyboardMouseHook> Binder = new Binder<KeyboardMouseHook>();
    private static readonly IFluentLog Log = typeof(KeyboardMouseHook).PrepareLogger();

    private readonly PendingHook global;
    private readonly PendingHook app;

    private bool systemHookIsActive;
    private bool appHookIsActive;

    static KeyboardMouseHook()
    {
        // These bindings are declared once per type and take effect for an instance only after
        // Binder.Attach in the constructor. They keep SystemHookIsActive and AppHookIsActive equal
        // to whether each shared hook currently exists.
        Binder.Bind(x => x.global.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.app.IsActive).To(x => x.AppHookIsActive);
    }

    internal KeyboardMouseHook(IFactory<IKeyboardMouseEvents> globalHookFactory, IFactory<IKeyboardMouseEvents> appHookFactory, IScheduler threadPoolScheduler)
    {
        // The factories are deferred, so no hook is created here, only when the first subscriber
        // arrives. Both holders are added to Anchors so they are disposed with this object.
        global = new PendingHook(() => new HookSession("Global", globalHookFactory)).AddTo(Anchors);
        app = new PendingHook(() => new HookSession("App", appHookFactory)).AddTo(Anchors);

        Binder.Attach(this).AddTo(Anchors);
        
        // SubscribeOn moves the subscribe call onto the scheduler instead of the caller's thread,
        // and with it the hook creation and the disposal of the subscription.
        System = global.Source.SubscribeOn(threadPoolScheduler);
        Application = app.Source.SubscribeOn(threadPoolScheduler);
    }

    public IObservable<IKeyboardMouseEvents> System { get; }
    
    public IObservable<IKeyboardMouseEvents> Application { get; }

    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        private set
        {
            // Skipping equal values keeps repeated binder updates from raising redundant change
            // notifications.
            if (systemHookIsActive == value)
            {
                return;
            }
            systemHookIsActive = value;
            RaisePropertyChanged();
        }
    }

    public bool AppHookIsActive
    {
        get => appHookIsActive;
        private set
        {
            if (appHookIsActive == value)
            {
                return;
            }
            appHookIsActive = value;
            RaisePropertyChanged();
        }
    }

    private sealed class PendingHook : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(PendingHook).PrepareLogger();
        
        private readonly Func<HookSession> hookFactory;
        private readonly object gate = new();
        private HookSession? pending;
        /// <summary>
        /// Counts the live subscriptions to Source and is guarded by gate. With two subscribers it
        /// is 2. When the first unsubscribes it drops to 1 and the hook is kept; when the second
        /// unsubscribes it drops to 0 and the hook is disposed.
        /// </summary>
        private int refCount;
        private bool isActive;

        public PendingHook(Func<HookSession> hookFactory)
        {
            this.hookFactory = hookFactory;
            Source = Observable.Create<IKeyboardMouseEvents>(observer =>
            {
                var d = new CompositeDisposable();
                // The cleanup is registered before the lock is taken, so disposing the returned
                // disposable always runs the decrement for this subscriber.
                Disposable.Create(OnUnsubscribe).AddTo(d);
                
                lock (gate)
                {
                    Log.Info($"Creating new pending hook, refs: {refCount} => {refCount + 1}");
                    refCount++;
                    // Only the first subscriber after a full release reaches the factory, and it
                    // calls the factory inside the lock, so concurrent subscribers cannot create
                    // two sessions.
                    if (pending == null)
                    {
                        Log.Info("Pending hook is not initialized yet");
                        pending = hookFactory();
                        Log.Info($"Pending hook created: {pending}");
                    }

                    if (pending == null)
                    {
                        throw new InvalidOperationException("Pending must not be null");
                    }
                    
                    // Each subscriber receives exactly one value, the shared hook, and no
                    // completion. The hook stays usable until the subscription is disposed.
                    observer.OnNext(pending.Source);
                    IsActive = true;
                }

                return d;

                void OnUnsubscribe()
                {
                    lock (gate)
                    {
                        Log.Info($"Current refs count: {refCount} => {refCount - 1}");
                        refCount--;
                        if (refCount > 0)
                        {
                            Log.Info($"Pending hook is still in use, refs: {refCount}, hook: {pending}");
                            return;
                        }

                        if (pending == null)
                        {
                            throw new InvalidOperationException($"Can't clean-up pending - no instance available");
                        }
                        
                        Log.Info($"Disposing pending: {pending}");
                        // Disposing the session runs its anchors, which include its
                        // thread-checking teardown. Setting pending to null afterwards lets the
                        // next subscriber create a fresh session.
                        pending.Dispose();
                        pending = null;
                        IsActive = false;
                    }
                }
            });
        }

        public int RefCount => refCount;

        public IObservable<IKeyboardMouseEvents> Source { get; }

        public bool IsActive
        {
            get => isActive;
            private set
            {
                if (isActive == value)
                {
                    return;
                }
                isActive = value;
                RaisePropertyChanged();
            }
        }
    }

    private sealed class HookSession : DisposableReactiveObject
    {
        /// <summary>
        /// Shared across all sessions and incremented atomically, so each session gets a distinct
        /// instanceId in log output.
        /// </summary>
        private static long globalCounter;
        private readonly int threadId;
        private readonly long instanceId = Interlocked.Increment(ref globalCounter);
        private readonly string type;

        public HookSession(string type, IFactory<IKeyboardMouseEvents> hookFactory)
        {
            Log.Info($"Creating new hook instance: {this}");
            this.type = type;
            
            // The creating thread's native id is kept so that disposal can be compared against it.
            threadId = Kernel32.GetCurrentThreadId();
            Source = CreateHook(type, hookFactory);
            Log.Info($"Created hook instance {this}, thread id: {threadId}");
            // Registers the thread-checked teardown, so disposing the session's Anchors releases
            // the underlying hook.
            Disposable.Create(Dispose).AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source { get; }

        private static IKeyboardMouseEvents CreateHook(string type, IFactory<IKeyboardMouseEvents> hookFactory)
        {
            IKeyboardMouseEvents output;
            Log.Info("Creating new " + type + " hook");
            Log.Info($"Creating new {type} hook using {nameof(IKeyboardMouseEvents)} factory");
            output = hookFactory.Create();
            Log.Info($"Created new {type} hook using {nameof(IKeyboardMouseEvents)} factory: {output}");
            return output;
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append("");
            builder
                .AppendParameter(nameof(instanceId), instanceId)
                .AppendParameter(nameof(type), type)
                .AppendParameter(nameof(Source), Source);
        }
        
        private void Dispose()
        {
            Log.Info($"Disposing low-level hook, {this}");
            var currentThreadId = Kernel32.GetCurrentThreadId();
            // Disposal on a thread other than the creating one is logged as a warning and then
            // rejected with an exception, leaving the underlying hook undisposed.
            if (currentThreadId != threadId)
            {
                Log.Warn($"Hook was initialized on thread {threadId}, but is disposed on thread {currentThreadId}");
                throw new InvalidOperationException($"Hook {this} is owned by another thread: initialized on thread {threadId}, but is disposed on thread {currentThreadId}");
            }
            Source.Dispose();
            Log.Info($"Disposed low-level hook: {this}");
        }
    }
}
