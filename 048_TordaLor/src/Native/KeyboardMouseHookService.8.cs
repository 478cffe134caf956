/*
 * Exposes two observables, one for a system-wide hook and one for an application hook. Each hands
 * its subscribers a shared IKeyboardMouseEvents instance that is created on the first subscription
 * and disposed when the last subscription ends. HookObservableSource keeps the subscriber count
 * and the current HookSession under a lock. HookSession wraps one factory-made instance and
 * insists it is disposed on the thread that created it. Each source's IsActive flag is mirrored
 * into the service's own notifying properties.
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
using ReactiveUI;
using WindowsHook;

namespace TordaLor.Native;

internal sealed class KeyboardMouseHookService : DisposableReactiveObject, IKeyboardMouseHookService
{
    private static readonly Binder<KeyboardMouseHookService> Binder = new();
    private static readonly IFluentLog Log = typeof(KeyboardMouseHookService).PrepareLogger();

    private readonly HookObservableSource appHook;
    private readonly HookObservableSource globalHook;

    private bool systemHookIsActive;
    private bool appHookIsActive;

    static KeyboardMouseHookService()
    {
        // These bindings copy each source's IsActive into the matching service property, so
        // observers of the service see hook start and stop without touching the private sources.
        Binder.Bind(x => x.globalHook.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.appHook.IsActive).To(x => x.AppHookIsActive);
    }

    internal KeyboardMouseHookService(IFactory<IKeyboardMouseEvents> globalFactory, IFactory<IKeyboardMouseEvents> appFactory, IScheduler scheduler)
    {
        // The lambda is only stored here; a HookSession, and so a real hook, is created only when
        // the first subscriber arrives.
        appHook = new HookObservableSource(() => new HookSession("Application/App", appFactory)).AddTo(Anchors);
        globalHook = new HookObservableSource(() => new HookSession("SYSTEM/Global", globalFactory)).AddTo(Anchors);

        // SubscribeOn moves both subscription and disposal onto the scheduler, so hook creation
        // and teardown happen there rather than on the caller's thread.
        System = globalHook.Source.SubscribeOn(scheduler);
        Application = appHook.Source.SubscribeOn(scheduler);

        // Attach activates the static bindings for this instance; adding it to Anchors stops them
        // when the service is disposed.
        Binder.Attach(this).AddTo(Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System { get; }

    public IObservable<IKeyboardMouseEvents> Application { get; }

    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        private set => this.RaiseAndSetIfChanged(ref systemHookIsActive, value);
    }

    public bool AppHookIsActive
    {
        get => appHookIsActive;
        private set => this.RaiseAndSetIfChanged(ref appHookIsActive, value);
    }

    private sealed class HookSession : DisposableReactiveObject
    {
        /// <summary>
        /// Shared by every session of both kinds; Interlocked keeps ids unique when sessions are
        /// made on different threads, e.g. the first app session gets 1 and a later global session
        /// gets 2.
        /// </summary>
        private static long KeyboardHooksCreatedCounter;

        private readonly string hookName;
        private readonly int hookCreatedThreadId;
        private readonly IKeyboardMouseEvents source;
        private readonly long id = Interlocked.Increment(ref KeyboardHooksCreatedCounter);

        public HookSession(string hookName, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info($"Creating hook {this}");
            this.hookName = hookName;
            hookCreatedThreadId = Kernel32.GetCurrentThreadId();
            source = CreateHookInstance(hookName, factory);
            Log.Info($"New hook {this} was created, hookCreatedThreadId: {hookCreatedThreadId}");
            // Disposing the session's Anchors runs DisposeHook, which releases the wrapped
            // instance.
            Disposable.Create(DisposeHook).AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source => source;

        private static IKeyboardMouseEvents CreateHookInstance(string hookName, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info("[HookInstance:" + hookName + "] Starting to create hook instance");
            Log.Info($"[HookInstance:{hookName}] Invoking {nameof(factory)}");
            var result = factory.Create();
            Log.Info($"[HookInstance:{hookName}] Successfully created hook instance using {nameof(factory)}: {result}");
            return result;
        }

        protected override void FormatToString(ToStringBuilder t)
        {
            base.FormatToString(t);

            t.Append("HookInstance");
            t.AppendParameter(nameof(id), id);
            t.AppendParameter(nameof(hookName), hookName);
            t.AppendParameter(nameof(Source), Source);
        }

        private void DisposeHook()
        {
            Log.Info($"Disposing keyboard-mouse hook for {this}");
            var currentThreadId = Kernel32.GetCurrentThreadId();
            // If the threads differ, this throws before Source.Dispose, so the wrapped instance is
            // left undisposed.
            if (hookCreatedThreadId != currentThreadId)
            {
                Log.Warn($"Hook create thread({hookCreatedThreadId}) is not equals to current thread id({currentThreadId})");
                throw new InvalidOperationException($"[{this}] Hook create thread({hookCreatedThreadId}) is not equals to current thread id({currentThreadId})");
            }

            Source.Dispose();
            Log.Info($"Successfully disposed keyboard-mouse hook for {this}");
        }
    }

    private sealed class HookObservableSource : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(HookObservableSource).PrepareLogger();

        /// <summary>
        /// Produces a new HookSession each time the count rises from zero.
        /// </summary>
        private readonly Func<HookSession> factory;
        private readonly object sync = new();
        private HookSession hook;
        private int refCount;
        private bool isActive;

        public HookObservableSource(Func<HookSession> factory)
        {
            this.factory = factory;
            Source = Observable.Create<IKeyboardMouseEvents>(Subscribe);
        }

        public int RefCount => refCount;

        public IObservable<IKeyboardMouseEvents> Source { get; }

        public bool IsActive
        {
            get => isActive;
            private set => this.RaiseAndSetIfChanged(ref isActive, value);
        }

        private IDisposable Subscribe(IObserver<IKeyboardMouseEvents> observer)
        {
            // The returned composite carries Unsubscribe, so disposing a subscription decrements
            // the count once.
            var anchors = new CompositeDisposable();
            Disposable.Create(Unsubscribe).AddTo(anchors);

            lock (sync)
            {
                refCount++;
                Log.Info($"Client requested new hook, refCount {refCount - 1} => {refCount}");

                // Only the first subscriber creates a session; later ones reuse the existing hook.
                if (hook == null)
                {
                    Log.Info("Local hook does not exist, creating new hook instance...");
                    hook = factory();
                    Log.Info($"New hook instance created: {hook}");
                }

                if (hook == null)
                {
                    throw new InvalidOperationException("Hook provider returned nothing");
                }

                // Every subscriber gets the same shared instance as a single OnNext with no
                // completion, so its sequence stays open until it is disposed.
                observer.OnNext(hook.Source);
                // IsActive changes inside the lock, so it cannot disagree with whether a hook
                // exists.
                IsActive = true;
            }

            return anchors;
        }

        private void Unsubscribe()
        {
            lock (sync)
            {
                // With two subscribers the count is 2; the first release drops it to 1 and returns
                // early, and the second drops it to 0 and disposes the hook.
                refCount--;
                Log.Info($"Client released hook, refCount {refCount + 1} => {refCount}");
                if (refCount > 0)
                {
                    Log.Info($"RefCount is {refCount} - nothing to dispose, hook: {hook}");
                    return;
                }

                if (hook == null)
                {
                    throw new InvalidOperationException("Attempted to dispose valid hook instance but no instance was created");
                }

                Log.Info($"Disposing hook {hook}");
                hook.Dispose();
                IsActive = false;
                // Clearing the field makes the next subscription build a fresh session rather than
                // reuse a disposed one.
                hook = null;
            }
        }
    }
}
