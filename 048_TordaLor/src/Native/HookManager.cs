using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using JetBrains.Annotations;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using WindowsHook;

namespace TordaLor.Native;

/// <summary>
/// Shares one system-wide and one in-app hook among all subscribers, reference-counted per hook,
/// and mirrors each hook's active state into bindable properties.
/// </summary>
internal sealed class HookManager : DisposableReactiveObject, IHookManager
{
    private static readonly IFluentLog Log = typeof(HookManager).PrepareLogger();

    private static readonly Binder<HookManager> Binder = new();

    private readonly SharedHookSource systemEvents;
    private readonly SharedHookSource appEvents;

    private readonly IObservable<IKeyboardMouseEvents> system;
    private readonly IObservable<IKeyboardMouseEvents> application;

    private bool systemHookIsActive;
    private bool appHookIsActive;

    static HookManager()
    {
        // Bindings are declared once per type and only take effect for an instance after
        // Binder.Attach.
        Binder.Bind(x => x.systemEvents.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.appEvents.IsActive).To(x => x.AppHookIsActive);
    }

    internal HookManager(IFactory<IKeyboardMouseEvents> systemEventFactory, IFactory<IKeyboardMouseEvents> appEventFactory, IScheduler scheduler)
    {
        systemEvents = new SharedHookSource(() => new HookInstance("System", systemEventFactory)).AddTo(Anchors);
        appEvents = new SharedHookSource(() => new HookInstance("Application", appEventFactory)).AddTo(Anchors);
        // SubscribeOn runs both subscription and its disposal on the scheduler, so hook creation
        // and the thread-checked disposal happen on the same thread.
        system = systemEvents.Source.SubscribeOn(scheduler);
        application = appEvents.Source.SubscribeOn(scheduler);
        
        // Attached last so the bindings see fields that are already assigned.
        Binder.Attach(this).AddTo(Anchors);
    }
    
    public IObservable<IKeyboardMouseEvents> System => system;
    public IObservable<IKeyboardMouseEvents> Application => application;

    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        private set
        {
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

    /// <summary>
    /// Reference-counted holder: the first subscriber creates the hook, each subscriber gets the
    /// same instance, and the last unsubscribe disposes it.
    /// </summary>
    private sealed class SharedHookSource : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(SharedHookSource).PrepareLogger();
        private readonly Func<HookInstance> hookFactory;
        private readonly object refCountGate;
        private HookInstance hook;
        private int refCount;
        private readonly IObservable<WindowsHook.IKeyboardMouseEvents> source;
        private bool isActive;

        public SharedHookSource(Func<HookInstance> hookFactory)
        {
            refCountGate = new object();
            this.hookFactory = hookFactory;
            source = Observable.Create<WindowsHook.IKeyboardMouseEvents>(
                observer =>
                {
                    var disposables = new CompositeDisposable();

                    // Registered before the increment, so an exception from the factory or the
                    // null check still decrements on disposal and the count stays balanced.
                    Disposable.Create(OnSourceDisposed).AddTo(disposables);

                    lock (refCountGate)
                    {
                        Log.Info($"Incrementing refcount from {refCount} to {refCount + 1}");
                        refCount++;
                        // Only the first subscriber, or the first one after the hook was disposed,
                        // creates a hook; later ones reuse it.
                        if (hook == null)
                        {
                            Log.Info($"Creating hook");
                            hook = hookFactory();
                            Log.Info($"Created hook {hook}");
                        }

                        if (hook == null)
                        {
                            throw new InvalidOperationException($@"Could not create hook from factory");
                        }
                        // Emits a single value and never completes; the subscription holds the
                        // reference until it is disposed.
                        observer.OnNext(hook.Source);
                        
                        IsActive = true;
                    }
                    
                    return disposables;
                });
        }

        /// <summary>
        /// For example, with three subscribers, the first two disposals only drop the count to 2
        /// and 1; the third reaches 0 and disposes the hook.
        /// </summary>
        private void OnSourceDisposed()
        {
            lock (refCountGate)
            {
                Log.Info($"Decrementing refcount from {refCount} to {refCount - 1}");
                refCount--;
                if (refCount > 0)
                {
                    Log.Info($"Hook is still in use, refcount: {refCount}, hook: {hook}");
                    return;
                }
                if (hook == null)
                {
                    // Reaching zero with no hook means increments and decrements got out of step.
                    throw new InvalidOperationException($@"Could not dispose active hook, instance does not exist");
                }
                Log.Info($"Disposing hook {hook}");
                hook.Dispose();
                // Cleared so a later subscription creates a fresh hook instead of reusing a
                // disposed one.
                hook = null;
                IsActive = false;
            }
        }

        public int RefCount => refCount;
        
        public IObservable<WindowsHook.IKeyboardMouseEvents> Source => source;

        public bool IsActive
        {
            get { return isActive; }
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

    /// <summary>
    /// Records the creating native thread; disposal throws on any other thread.
    /// </summary>
    private sealed class HookInstance : DisposableReactiveObject
    {
        private static long refIdx;
        /// <summary>
        /// Process-wide sequence that tells instances apart in logs.
        /// </summary>
        private readonly long refId = Interlocked.Increment(ref refIdx);
        private readonly int threadId;
        private readonly string key;

        public HookInstance([NotNull] string key, [NotNull] IFactory<IKeyboardMouseEvents> hookFactory)
        {
            Log.Info($"Initializing {this}");
            
            var currentThread = Kernel32.GetCurrentThreadId();
            this.key = key;
            this.threadId = currentThread;
            this.Source = CreateEvents(key, hookFactory);
            Log.Info($"Created hook {this} by thread #{threadId}");
            Disposable.Create(DoDispose).AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source { get; }

        private static IKeyboardMouseEvents CreateEvents(string key, Prism.IFactory<IKeyboardMouseEvents> hookFactory)
        {
            Log.Info($"Creating {key} GlobalEvents hook");
            Log.Info($"Creating {key} events hook using factory");
            var result = hookFactory.Create();
            Log.Info($"Created {key} events hook: {result}");
            return result;
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.AppendParameter("Source", Source);
            builder.AppendParameter("Key", key);
            builder.AppendParameter("RefId", refId);
            builder.Append("]");
        }
        
        private void DoDispose()
        {
            Log.Info($"Disposing {this}");
            var currentThread = Kernel32.GetCurrentThreadId();
            // Disposing from a different thread throws instead of disposing the source, leaving it
            // alive.
            if (currentThread != threadId)
            {
                Log.Warn($"Hook was created by thread #{threadId}, current thread #{currentThread}");
                throw new InvalidOperationException($"Could not dispose {this}, required thread #{threadId}, current thread #{currentThread}");
            }

            Source.Dispose();
            Log.Info($"Disposed {this}");
        }
    }
}
