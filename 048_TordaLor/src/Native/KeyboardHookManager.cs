/*
 * Shares one system-wide and one application-level keyboard/mouse hook among any number of Rx
 * subscribers, creating each hook on first subscription and disposing it when the last
 * subscription ends. Each SharedEventSource keeps a lock-guarded reference count over a
 * HookSession, which wraps an IKeyboardMouseEvents from a factory and records the thread it was
 * built on. The manager subscribes both sources on a supplied scheduler and copies each source's
 * IsActive flag into its own change-notifying properties through static bindings attached per
 * instance.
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

internal sealed class KeyboardHookManager : DisposableReactiveObject, IHookEventSource
{
    /// <summary>
    /// Shared by all instances: the binding rules are declared once in the static constructor, and
    /// each instance joins them through Attach, with the returned handle tied to Anchors.
    /// </summary>
    private static readonly Binder<KeyboardHookManager> Binder = new();
    private static readonly IFluentLog Log = typeof(KeyboardHookManager).PrepareLogger();
    private readonly SharedEventSource systemSource;
    private readonly SharedEventSource appSource;
    private readonly IObservable<IKeyboardMouseEvents> system;
    private readonly IObservable<IKeyboardMouseEvents> application;
    private bool systemHookIsActive;
    private bool appHookIsActive;

    internal KeyboardHookManager(
        IFactory<IKeyboardMouseEvents> globalFactory,
        IFactory<IKeyboardMouseEvents> appFactory,
        IScheduler scheduler)
    {
        // The session is built lazily through this lambda, so the factory is not called until the
        // first subscription.
        systemSource = new SharedEventSource(() => new HookSession("gResourceMonitor::Hook::SystemHook", globalFactory)).AddTo(Anchors);
        // SubscribeOn runs the subscription, and with it any session creation, on the scheduler;
        // Rx also schedules the unsubscription there, which matters because a HookSession refuses
        // disposal from a thread other than the one that created it.
        system = systemSource.Source.SubscribeOn(scheduler);
        appSource = new SharedEventSource(() => new HookSession("gResourceMonitor::Hook::ApplicationHook", appFactory)).AddTo(Anchors);
        application = appSource.Source.SubscribeOn(scheduler);
        Binder.Attach(this).AddTo(Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System => system;

    public IObservable<IKeyboardMouseEvents> Application => application;

    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        private set
        {
            // Returning early on equal values means a notification is raised only on a real
            // change.
            if (systemHookIsActive == value)
            {
                return;
            }
            systemHookIsActive = value;
            RaisePropertyChanged(nameof(SystemHookIsActive));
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
            RaisePropertyChanged(nameof(AppHookIsActive));
        }
    }

    /// <summary>
    /// Static field initialisers run before this body, so Binder already exists here; each rule
    /// maps a source's IsActive onto the matching public flag.
    /// </summary>
    static KeyboardHookManager()
    {
        Binder.Bind(x => x.systemSource.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.appSource.IsActive).To(x => x.AppHookIsActive);
    }

    /// <summary>
    /// This class wraps any LowLevelHook and alowes it to be reused with Reactive.* subscriptions
    /// It provides refcounting - underlying hook gets created on first subscription
    /// And it gets disposed when the last subscription is disposed.
    /// </summary>
    private sealed class SharedEventSource : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(SharedEventSource).PrepareLogger();
        private readonly Func<HookSession> sessionFactory;
        private readonly object gate = new();
        private HookSession? instance;
        private int refCount;
        private readonly IObservable<IKeyboardMouseEvents> source;
        private bool isActive;

        public SharedEventSource(Func<HookSession> sessionFactory)
        {
            this.sessionFactory = sessionFactory;
            // Each subscription emits the shared IKeyboardMouseEvents once and never completes, so
            // it holds its reference until the subscriber disposes it.
            source = Observable.Create<IKeyboardMouseEvents>(observer =>
            {
                var disposable = new CompositeDisposable();
                // The release is registered before the lock is taken; the count is raised only
                // once the instance exists, so a subscription that throws inside the lock leaves it
                // unchanged.
                Disposable.Create(Release).AddTo(disposable);
                lock (gate)
                {
                    // A negative count is treated as the disposed state, so no session is created
                    // once it is reached.
                    if (refCount < 0)
                    {
                        throw new ArgumentOutOfRangeException(nameof(refCount), "Underlying object was already disposed");
                    }
                    // Only the first subscriber after a zero count reaches the factory; e.g.
                    // subscribers A and B take the count from 0 to 1, creating the session, then
                    // from 1 to 2, reusing it.
                    if (instance == null)
                    {
                        Log.Info("Creating new underlying object");
                        instance = this.sessionFactory();
                        Log.Info($"Created new underlying object: {instance}");
                    }
                    // Guards against a factory that returns null, before the refcount is raised.
                    if (instance == null)
                    {
                        throw new InvalidOperationException("Underlying object is null");
                    }
                    Log.Info($"Incrementing refcount: {refCount} => {refCount + 1}");
                    refCount += 1;
                    // The value is pushed while the lock is held, so the subscriber receives it
                    // before another thread can release or replace the session.
                    observer.OnNext(instance.Source);
                    IsActive = true;
                }

                return disposable;
            });
        }

        /// <summary>
        /// Runs when a subscription is disposed; continuing the example, B's disposal takes the
        /// count from 2 to 1 and keeps the session, and A's takes it from 1 to 0 and disposes it,
        /// clearing the instance so the next subscriber gets a fresh session with a new id.
        /// </summary>
        private void Release()
        {
            lock (gate)
            {
                Log.Info($"Decrementing refcount: {refCount} => {refCount - 1}");
                refCount -= 1;
                if (refCount > 0)
                {
                    Log.Info($"Refcount is still {refCount}, keeping underlying object: {instance}");
                    return;
                }

                if (refCount < 0)
                {
                    return;
                }

                if (instance == null)
                {
                    throw new InvalidOperationException("Underlying object is null - programming error");
                }
                Log.Info($"Refcount reached zero, disposing underlying object: {instance}");
                instance.Dispose();
                instance = null;
                IsActive = false;
            }
        }

        public int RefCount => refCount;

        public IObservable<IKeyboardMouseEvents> Source => source;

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
                RaisePropertyChanged(nameof(IsActive));
            }
        }
    }

    /// <summary>
    /// This class is intended to provide wrapper and interop between WindowsHooks library and Reactive.* framework
    /// It provides possibility to start the hook and dispose it later
    /// </summary>
    private sealed class HookSession : DisposableReactiveObject
    {
        private static long globalIdx;
        private readonly int threadId;
        private readonly string name;
        private readonly IKeyboardMouseEvents source;
        /// <summary>
        /// The static counter is shared by every session, and Interlocked.Increment gives each
        /// session a distinct id starting at 1, shown in log output.
        /// </summary>
        private readonly long id = Interlocked.Increment(ref globalIdx);

        public HookSession(string name, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info($"[Hook.Resource {this}] Creating hook");
            this.name = name;
            // The creating thread is recorded so Release can insist on disposal from that same
            // thread.
            threadId = Kernel32.GetCurrentThreadId();
            source = CreateHook(name, factory);
            Log.Info($"[Hook.Resource {this}] Created hook on thread {threadId}");
            // Release is registered in the session's Anchors; SharedEventSource disposes the
            // session when its count reaches zero.
            Disposable.Create(Release).AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source => source;

        private static IKeyboardMouseEvents CreateHook(string name, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info("[Hook.Resource " + name + "] Preparing hook");
            Log.Info($"[Hook.Resource {name}] Creating new hook");
            var hook = factory.Create();
            Log.Info($"[Hook.Resource {name}] Created new hook: {hook}");
            return hook;
        }

        private void Release()
        {
            Log.Info($"[Hook.Resource {this}] Disposing the hook");
            var currentThreadId = Kernel32.GetCurrentThreadId();
            // A mismatch throws before the hook is touched, leaving it undisposed, so disposal has
            // to reach the creating thread, as SubscribeOn arranges when the manager's scheduler
            // keeps to one thread.
            if (currentThreadId != threadId)
            {
                Log.Warn($"Hook must be disposed on the thread it was created on, expected thread {threadId}, actual {currentThreadId}");
                throw new InvalidOperationException($"[Hook.Resource {this}] Hook must be disposed on the thread it was created on, expected thread {threadId}, actual {currentThreadId}");
            }
            Source.Dispose();
            Log.Info($"[Hook.Resource {this}] Disposed hook");
        }

        /// <summary>
        /// Adds the id, name and wrapped source to the text produced when a session is formatted,
        /// as in the log messages above.
        /// </summary>
        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(nameof(HookSession));
            builder.AppendParameter(nameof(id), id);
            builder.AppendParameter(nameof(name), name);
            builder.AppendParameter(nameof(Source), Source);
        }
    }
}
