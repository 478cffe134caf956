using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using WindowsHook;

namespace TordaLor.Native;

/// <summary>
/// Exposes shared system-wide and in-application hook streams; each underlying hook exists only
/// while it has at least one subscriber.
/// </summary>
internal sealed class AtomicKeyboardHook : DisposableReactiveObject, IHookEventSource
{
    private static readonly Binder<AtomicKeyboardHook> Binder = new();
    private static readonly IFluentLog Log = typeof(AtomicKeyboardHook).PrepareLogger();
    private readonly RefCountedKeyboardHook systemHook;
    private readonly RefCountedKeyboardHook processHook;

    static AtomicKeyboardHook()
    {
        // Mirrors each ref-counted hook's IsActive onto this object's properties, so the flags
        // change when the first subscriber arrives or the last one leaves.
        Binder.Bind(x => x.systemHook.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.processHook.IsActive).To(x => x.AppHookIsActive);
    }

    public AtomicKeyboardHook(
        IFactory<IKeyboardMouseEvents> globalHookFactory,
        IFactory<IKeyboardMouseEvents> processHookFactory,
        IScheduler subscribeOnScheduler)
    {
        // Nothing is created here; the factory runs only on the first subscription.
        systemHook = new RefCountedKeyboardHook(() => new KeyboardHook("GLOBAL", globalHookFactory)).AddTo(Anchors);
        processHook = new RefCountedKeyboardHook(() => new KeyboardHook("PROCESS", processHookFactory)).AddTo(Anchors);
        Binder.Attach(this).AddTo(Anchors);

        // SubscribeOn decides which thread runs the subscribe and dispose logic, so the hook is
        // created and released on that scheduler's thread, which DeleteHook requires to match.
        System = systemHook.Source.SubscribeOn(subscribeOnScheduler);
        Application = processHook.Source.SubscribeOn(subscribeOnScheduler);
    }

    private bool systemHookIsActive;

    private bool appHookIsActive;

    public IObservable<IKeyboardMouseEvents> System { get;}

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
    /// Wraps a single hook instance and records the thread that created it, so release can be
    /// checked against that thread.
    /// </summary>
    private sealed class KeyboardHook : DisposableReactiveObject
    {
        private static long Counter;
        private readonly long id = Interlocked.Increment(ref Counter);
        private readonly string reason;
        private readonly int threadId;
        private readonly IKeyboardMouseEvents hook;

        public KeyboardHook(string reason, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info($"New Hook allocated: {this}");
            this.reason = reason;
            // Records the native thread id rather than the managed one, because DeleteHook
            // compares it with the disposing thread's native id.
            threadId = PInvoke.Kernel32.GetCurrentThreadId();
            hook = CreateHook(reason, factory);
            // Releasing the hook is tied to disposing this wrapper, so disposing through Anchors
            // runs the thread check.
            Disposable.Create(DeleteHook).AddTo(Anchors);
            Log.Info($"Hook initialized: {this}, thread {threadId}");
        }

        public IKeyboardMouseEvents Source => hook;

        private static IKeyboardMouseEvents CreateHook(string reason, IFactory<IKeyboardMouseEvents> factory)
        {
            IKeyboardMouseEvents result;
            
            Log.Info($"Requested to create Hook: {reason}");
            Log.Info($"[{reason}] Creating hook using {nameof(factory)}");
            result = factory.Create();
            Log.Info($"[{reason}] Hook created using {nameof(factory)}: {result}");

            return result;
        }

        protected override void FormatToString(ToStringBuilder stringBuilder)
        {
            base.FormatToString(stringBuilder);
            stringBuilder.AppendParameter("Id", id);
            stringBuilder.Append(", Thread");
            stringBuilder.AppendParameter("Reason", reason);
            stringBuilder.AppendParameter("Hook", Source);
        }

        private void DeleteHook()
        {
            int currentThreadId;
            
            Log.Info($"Hook scheduled for disposal: {this}");
            currentThreadId = PInvoke.Kernel32.GetCurrentThreadId();
            // Disposing from any other thread throws and leaves the hook undisposed.
            if (threadId != currentThreadId)
            {
                Log.Warn($"Hook must be released on the same thread on which it was created, thread {threadId} -> {currentThreadId}");
                throw new InvalidOperationException($"Hook {this} must be released on the same thread on which it was created, thread {threadId} -> {currentThreadId}");
            }

            Source.Dispose();
            Log.Info($"Hook disposed: {this}");
        }
    }

    /// <summary>
    /// Shares one hook among all subscribers: the first subscription creates it and the last
    /// unsubscription disposes it.
    /// </summary>
    private sealed class RefCountedKeyboardHook : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(RefCountedKeyboardHook).PrepareLogger();

        private readonly object gate = new();

        private readonly Func<KeyboardHook> factory;

        private KeyboardHook hook;

        private int refCount;

        private readonly IObservable<IKeyboardMouseEvents> source;

        private bool isActive;

        public RefCountedKeyboardHook(Func<KeyboardHook> factory)
        {
            this.factory = factory;
            source = Observable.Create<IKeyboardMouseEvents>(observer =>
            {
                var anchors = new CompositeDisposable();
                // Release is registered before the count is increased. If the factory throws, the
                // subscription's disposable is never returned, so Release does not run for it.
                Disposable.Create(Release).AddTo(anchors);


                // The counter and the hook reference change only under the gate, so concurrent
                // subscribers never create two hooks.
                lock (gate)
                {
                    if (hook == null)
                    {
                        Log.Info("Creating new hook instance");
                        hook = factory();
                        Log.Info($"New Hook created: {hook}");
                    }

                    if (hook == null)
                    {
                        throw new InvalidOperationException("Hook should be set by now");
                    }

                    // The count is raised only once the hook exists, so a factory that throws
                    // leaves it unchanged.
                    refCount++;
                    Log.Info($"Acquired hook, refCount in cache {refCount - 1} -> {refCount}");

                    // Each subscriber gets the shared instance exactly once and no completion, so
                    // the subscription stays open and the hook stays alive until the subscriber
                    // disposes it.
                    observer.OnNext(hook.Source);
                    IsActive = true;

                }

                return anchors;
            });
        }

        public int RefCount => refCount;

        public IObservable<IKeyboardMouseEvents> Source => source;

        public bool IsActive
        {
            get => isActive;
            private set => RaiseAndSetIfChanged(ref isActive, value);
        }

        private void Release()
        {
            lock (gate)
            {
                Log.Info($"Releasing hook, refCount in cache {refCount} -> {refCount - 1}");
                refCount--;
                // For example, two subscribers take the count to 2; the first release brings it to
                // 1 and keeps the hook, the second brings it to 0 and disposes it.
                switch (refCount)
                {
                    case > 0:
                        Log.Info($"Released hook, still have {refCount} active subscribers, NOT disposing the hook {hook}");
                        break;
                    default:
                        if (hook == null)
                        {
                            throw new InvalidOperationException("Hook is not set");
                        }
                        
                        Log.Info($"Disposing hook: {hook}");
                        IsActive = false;
                        // Disposal runs inside the lock on the releasing thread, so a wrong-thread
                        // exception comes out of the subscriber's Dispose call.
                        hook.Dispose();
                        hook = null;
                        break;
                }
            }
        }
    }
}
