/*
 * Shares one keyboard and mouse hook per scope among any number of subscribers, creating it on the
 * first subscription and releasing it when the last subscription is disposed. KeyboardMouseHooks
 * builds two RefCountedHook instances, one from the global factory and one from the application
 * factory, and exposes each through an observable subscribed on the given scheduler.
 * RefCountedHook counts subscriptions under a lock and wraps a HookEventSource, which creates the
 * IKeyboardMouseEvents and throws if released on a thread other than its creating one. A static
 * binder mirrors each counter's IsActive into SystemHookIsActive and AppHookIsActive.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using DynamicData;
using DynamicData.Aggregation;
using DynamicData.Binding;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using ReactiveUI;
using WindowsHook;
using static PInvoke.User32;

namespace TordaLor.Native;

internal sealed class KeyboardMouseHooks : DisposableReactiveObject, IKeyboardMouseHooks
{
    private static readonly Binder<KeyboardMouseHooks> binder = new();
    private static readonly IFluentLog Log = typeof(KeyboardMouseHooks).PrepareLogger();
    
    private readonly RefCountedHook hook;

    private readonly RefCountedHook hook2;

    private readonly IObservable<IKeyboardMouseEvents> system;
    private readonly IObservable<IKeyboardMouseEvents> application;
    private bool systemHookIsActive;
    private bool appHookIsActive;

    /// <summary>
    /// The bindings are declared once for the type; an instance joins them only through
    /// binder.Attach in the constructor.
    /// </summary>
    static KeyboardMouseHooks()
    {
        binder.Bind(@in => @in.hook.IsActive).To(@in => @in.SystemHookIsActive);
        binder.Bind(@in => @in.hook2.IsActive).To(@in => @in.AppHookIsActive);
    }

    private sealed class RefCountedHook : DisposableReactiveObject {
        private static readonly IFluentLog Log = typeof(RefCountedHook).PrepareLogger();

        private readonly object sync = new();
        
        private readonly Func<HookEventSource> hookFactory;
        private HookEventSource? hook;
        private int refCount;

        private readonly IObservable<IKeyboardMouseEvents> source;
        private bool isActive;

        public RefCountedHook(Func<HookEventSource> createHook)
        {
            // Each subscription increments the count and receives the shared hook's Source as its
            // single value; the sequence never completes, so the hook stays counted until the
            // subscription is disposed. Example: two subscribers move the count 0 to 1, creating
            // the hook, then 1 to 2, reusing it.
            source = Observable.Create<IKeyboardMouseEvents>(observer =>
            {
                var disposable = new CompositeDisposable();
                // Disposing the returned subscription runs OnHookCompleted, undoing the increment
                // made below.
                Disposable.Create(OnHookCompleted).AddTo(disposable);

                lock (sync)
                {
                    refCount++;
                    Log.Info($"Hook RefCount: {refCount - 1} -> {refCount}");
                    if (hook is null)
                    {
                        Log.Info("Hook has been created");
                        hook = createHook();
                        Log.Info($"Hook: {hook}");
                    }

                    // Guards against a factory that returned null, so a null Source is never
                    // emitted.
                    if (hook is null)
                    {
                        throw new InvalidOperationException("Hook is null, did you call Dispose earlier?");
                    }
                    observer.OnNext(hook!.Source);
                    IsActive = true;
                }
                
                return disposable;
            });
            hookFactory = createHook;
        }

        /// <summary>
        /// Continuing the example, disposing one subscription goes 2 to 1 and keeps the hook;
        /// disposing the other goes 1 to 0, disposes the hook, clears it so the next subscription
        /// builds a new one, and turns IsActive off.
        /// </summary>
        private void OnHookCompleted()
        {
            lock (sync)
            {
                refCount--;
                Log.Info($"HookRefCount: {refCount + 1} -> {refCount}");

                if (refCount > 0)
                {
                    Log.Info($"Hook is still in use, RefCount: {refCount}, hook: {hook}");
                    return;
                }

                if (hook is null)
                {
                    throw new InvalidOperationException("Hook is not created");
                }

                Log.Info($"Hook RefCount is zero, releasing hook: {hook}");
                
                hook.Dispose();
                hook = null;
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
                // Raises PropertyChanged only on a real change, so the bound flags see each
                // activation and release once.
                if (isActive == value)
                {
                    return;
                }

                isActive = value;
                RaisePropertyChanged();
            }
        }
    }

    private sealed class HookEventSource : DisposableReactiveObject
    {
        private static long counter;
        /// <summary>
        /// Interlocked keeps ids distinct across threads; the id is used only in the ToString
        /// output written to the log.
        /// </summary>
        private readonly long id = Interlocked.Increment(ref counter);
        private readonly int currentProcessId;
        private readonly string eventThreadName;
        private readonly IKeyboardMouseEvents hook;

        public HookEventSource(string eventThreadName, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info($"Creating {this}");
            
            this.eventThreadName = eventThreadName;

            // Records the creating thread's id, which Dispose compares against.
            currentProcessId = Kernel32.GetCurrentThreadId();
            hook = Create(eventThreadName, factory);
            Log.Info($"Created {this}, thread: {currentProcessId}");

            // Registers the private release logic with Anchors, so it runs when Anchors is
            // disposed.
            Disposable.Create(Dispose).AddTo(Anchors);
        }
        
        public IKeyboardMouseEvents Source => hook;
        
        private static IKeyboardMouseEvents Create(string threadName, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info($@"[{threadName}] Creating hook");
            Log.Info($@"[{threadName}] Creating hook using {nameof(factory)}");
            var result = factory.Create();

            Log.Info($@"[{threadName}] Created hook using {nameof(factory)}: {result}");
            return result;
        } 

        protected override void FormatToString(ToStringBuilder sb)
        {
            base.FormatToString(sb);
            sb.Append(nameof(IDisposable));
            sb.AppendParameter("Id", id);
            sb.AppendParameter("EventThreadName", eventThreadName);
            sb.AppendParameter(nameof(Source), Source);
        }

        private void Dispose()
        {
            var currentThreadId = PInvoke.Kernel32.GetCurrentThreadId();

            Log.Info($"Releasing {this}");
            // A mismatch throws before Source is disposed, so the underlying hook is left in
            // place.
            if (currentThreadId != currentProcessId)
            {
                Log.Warn($"Invalid ThreadId on dispose, created on: {currentProcessId}, disposed on: {currentThreadId}");
                throw new InvalidOperationException($"Event hook must be created and disposed on the same thread, hook: {this}, created on: {currentProcessId}, disposed on: {currentThreadId}");
            }
            
            Source.Dispose();
            Log.Info($"Released {this}");
        }
    }

    internal KeyboardMouseHooks(IFactory<IKeyboardMouseEvents> createGlobalHook, IFactory<IKeyboardMouseEvents> createAppHook,
        IScheduler eventScheduler)
    {
        hook = new RefCountedHook(() =>
            new HookEventSource("System", createGlobalHook)
        ).AddTo(Anchors);
        
        // SubscribeOn moves both subscribing and disposing onto eventScheduler, so with a
        // single-threaded scheduler the hook is created and released on the same thread, as
        // HookEventSource requires.
        system = hook
            .Source
            .SubscribeOn(eventScheduler);
        
        hook2 = new RefCountedHook(() =>
            new HookEventSource("Application", createAppHook)
        ).AddTo(Anchors);
        
        application = hook2.Source
            .SubscribeOn(eventScheduler);
        
        // Connects this instance to the static bindings; the handle in Anchors ends them with this
        // object.
        binder.Attach(this).AddTo(Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System => system;
    
    public IObservable<IKeyboardMouseEvents> Application => application;

    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        // Written only by the binder, from the system counter's IsActive.
        private set => RaiseAndSetIfChanged(ref systemHookIsActive, value);
    }

    public bool AppHookIsActive
    {
        get => appHookIsActive;
        private set => RaiseAndSetIfChanged(ref appHookIsActive, value);
    }
}
