using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class KeyboardMouseHookService : DisposableReactiveObject, IMouseKeyboardEventSource
{
    private static readonly Binder<KeyboardMouseHookService> Binder = new();
    private static readonly IFluentLog Log = typeof(KeyboardMouseHookService).PrepareLogger();

    private readonly RefCountedHookSource systemSource;
    private readonly RefCountedHookSource appSource;
    private bool systemHookIsActive;
    private bool appHookIsActive;

    static KeyboardMouseHookService()
    {
        // Changes to IsActive on each source are pushed into the public flags through the binder
        // that Attach connects in the constructor.
        Binder.Bind(x => x.systemSource.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.appSource.IsActive).To(x => x.AppHookIsActive);
    }

    internal KeyboardMouseHookService(
        IFactory<IKeyboardMouseEvents> systemMouseKeyboardHookFactory,
        IFactory<IKeyboardMouseEvents> appMouseKeyboardHookFactory,
        IScheduler scheduler)
    {
        systemSource = new RefCountedHookSource(() => new HookEventsInstance(nameof(IMouseKeyboardEventSource.System), systemMouseKeyboardHookFactory)).AddTo(Anchors);
        appSource = new RefCountedHookSource(() => new HookEventsInstance(nameof(IMouseKeyboardEventSource.Application), appMouseKeyboardHookFactory)).AddTo(Anchors);

        // SubscribeOn moves both the Subscribe call and the disposal of its subscription onto the
        // scheduler, so a hook is created and released on the same thread, which
        // HookEventsInstance checks when it is disposed.
        System = systemSource.Source.SubscribeOn(scheduler);
        Application = appSource.Source.SubscribeOn(scheduler);

        Binder.Attach(this).AddTo(Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System { get; }

    public IObservable<IKeyboardMouseEvents> Application { get; }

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

    /// <summary>
    /// This class shares one HookEventsInstance across all subscribers, keeps a count of them, and
    /// sets IsActive while a hook exists.
    /// </summary>
    private sealed class RefCountedHookSource : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(RefCountedHookSource).PrepareLogger();
        private readonly Func<HookEventsInstance> factory;
        private readonly object gate = new();
        private HookEventsInstance instance;
        private int refCount;
        private bool isActive;

        public RefCountedHookSource(Func<HookEventsInstance> factory)
        {
            this.factory = factory;
            // Each subscription to Source runs Subscribe once, so every observer adds one
            // reference. For example, two subscribers give a refCount of 2, and the hook lasts
            // until both have left.
            Source = Observable.Create<IKeyboardMouseEvents>(Subscribe);
        }

        public int RefCount => refCount;

        public IObservable<IKeyboardMouseEvents> Source { get; }

        public bool IsActive
        {
            get => isActive;
            private set => RaiseAndSetIfChanged(ref isActive, value);
        }

        private IDisposable Subscribe(IObserver<IKeyboardMouseEvents> observer)
        {
            var result = new CompositeDisposable();
            // Release is registered before the lock is taken, so every subscription, including one
            // whose Subscribe then throws, lowers refCount exactly once when it is disposed.
            Disposable.Create(Release).AddTo(result);

            lock (gate)
            {
                Log.Info($"OnSubscribe {refCount} -> {refCount + 1}");
                refCount++;
                if (instance == null)
                {
                    Log.Info("Creating new instance");
                    // Only the first subscriber creates the hook, and it does so while holding the
                    // lock. Two subscribers arriving at once therefore share one instance and
                    // never build two.
                    instance = factory();
                    Log.Info($"Instance created {instance}");
                }

                if (instance == null)
                {
                    throw new InvalidOperationException("Expected instance to be initialized");
                }

                // The observer gets the single shared hook and never a completion, so the hook
                // stays counted until the subscription is disposed.
                observer.OnNext(instance.Source);
                IsActive = true;
            }

            return result;
        }

        private void Release()
        {
            lock (gate)
            {
                Log.Info($"OnUnSubscribe {refCount} -> {refCount - 1}");
                refCount--;
                // A count of zero or less destroys the instance. Disposing once more after that
                // throws, because the instance is already null.
                switch (refCount)
                {
                    case <= 0 when instance == null:
                        throw new InvalidOperationException("Instance is already released!");
                    case <= 0:
                        Log.Info($"Destroying an instance {instance}");
                        instance.Dispose();
                        instance = null;
                        IsActive = false;
                        break;
                    default:
                        Log.Info($"OnUnSubscribe Completed, refCount: {refCount}, instance: {instance}");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// This class wraps one hook created by the factory and records the thread that created it. It
    /// can only be disposed on that same thread.
    /// </summary>
    private sealed class HookEventsInstance : DisposableReactiveObject
    {
        private static long InstanceCounter;

        /// <summary>
        /// The instanceId is unique within the process because Interlocked.Increment makes it so.
        /// It tells apart, in the logs, a hook that was destroyed from one created again later.
        /// </summary>
        private readonly long instanceId = Interlocked.Increment(ref InstanceCounter);
        private readonly int originalThreadId;
        private readonly string name;

        public HookEventsInstance(string name, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info($"[+][{this}] Creating new instance");
            this.name = name;
            // This records the native thread id, not the managed thread id, to compare against
            // when the object is disposed.
            originalThreadId = Kernel32.GetCurrentThreadId();
            Source = CreateSource(name, factory);
            Log.Info($"[{this}] Instance created on thread {originalThreadId}");

            Disposable.Create(OnDispose).AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source { get; }

        private static IKeyboardMouseEvents CreateSource(string name, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info($"[{name}] Creating keyboard & mouse hook");
            Log.Info($"[{name}] Creating hook using {nameof(factory)}");
            var result = factory.Create();
            Log.Info($"[{name}] Created hook using {nameof(factory)}: {result}");
            return result;
        }

        protected override void FormatToString(ToStringBuilder stringBuilder)
        {
            base.FormatToString(stringBuilder);
            stringBuilder
                .Append("{")
                .AppendParameter(nameof(instanceId), instanceId)
                .AppendParameter(nameof(name), name)
                .AppendParameter(nameof(Source), Source);
        }

        private void OnDispose()
        {
            Log.Info($"[{this}] Disposing an instance");
            var currentThreadId = Kernel32.GetCurrentThreadId();
            // Disposing a hook on a thread other than the one that created it throws here, and
            // Source is then left undisposed.
            if (currentThreadId != originalThreadId)
            {
                Log.Warn($"This object should be disposed in the same thread it has been created ({originalThreadId}), current thread: {currentThreadId}");
                throw new InvalidOperationException($"Invalid thread for object disposal {this}, expected thread ({originalThreadId}), current thread: {currentThreadId}");
            }

            Source.Dispose();
            Log.Info($"[{this}] Instance has been completed");
        }
    }
}
