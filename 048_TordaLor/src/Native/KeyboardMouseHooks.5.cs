/*
 * Exposes keyboard and mouse hooks for the whole system and for this application as observables,
 * and opens a hook session only while someone is subscribed. Each RefCountedHook counts
 * subscribers under a lock, creates a HookSession on the first subscription and disposes it when
 * the last subscription ends. A HookSession calls its factory to create the events object and
 * records its creating thread, and it refuses to be disposed from any other thread. Each hook's
 * active flag is mirrored onto this class's public properties through a static Binder.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using WindowsHook;
using Unity;

namespace TordaLor.Native;

internal sealed class KeyboardMouseHooks : DisposableReactiveObject, IKeyboardMouseHooks
{
    private static readonly IFluentLog Log = typeof(KeyboardMouseHooks).PrepareLogger();

    private static readonly Binder<KeyboardMouseHooks> Binder = new Binder<KeyboardMouseHooks>();

    private readonly RefCountedHook appHook;
    private readonly RefCountedHook sysHook;
    private readonly IObservable<IKeyboardMouseEvents> system;
    private readonly IObservable<IKeyboardMouseEvents> application;

    private bool systemHookIsActive;
    private bool appHookIsActive;

    static KeyboardMouseHooks()
    {
        // These bindings mirror each hook's IsActive onto the public flags, so observers see when
        // a session is opened or torn down.
        Binder.Bind(x => x.sysHook.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.appHook.IsActive).To(x => x.AppHookIsActive);
    }

    internal KeyboardMouseHooks(
        IFactory<IKeyboardMouseEvents> globalHookFactory,
        IFactory<IKeyboardMouseEvents> appHookFactory,
        IScheduler scheduler)
    {
        // Both hooks belong to Anchors, so disposing this object disposes them; the name passed in
        // only labels the session in log output.
        sysHook = new RefCountedHook(() => new HookSession("SYSHOOK", globalHookFactory))
            .AddTo(Anchors);

        appHook = new RefCountedHook(() => new HookSession("APPHOOK", appHookFactory))
            .AddTo(Anchors);

        // Attach runs after both hooks are assigned, since the bindings read their IsActive.
        Binder.Attach(this).AddTo(Anchors);

        // SubscribeOn runs both the subscribe body, where a session may be created, and the
        // unsubscribe, where it may be disposed, through the scheduler. This matters because
        // HookSession throws when it is disposed from a thread other than the one that created it.
        system = sysHook.Source.SubscribeOn(scheduler);
        application = appHook.Source.SubscribeOn(scheduler);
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

    private sealed class RefCountedHook : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(RefCountedHook).PrepareLogger();

        private readonly Func<HookSession> eventBufferFactory;
        private readonly object gate = new();

        private HookSession hook;
        private int totalRefs;
        private bool isActive;

        private readonly IObservable<IKeyboardMouseEvents> source;

        public RefCountedHook(Func<HookSession> eventBufferFactory)
        {
            // Each subscriber receives the shared session's events object in a single OnNext. For
            // example, with two subscribers the count goes 0 to 1 and creates a session, then 1 to
            // 2 and reuses it. Disposing them takes the count 2 to 1, which keeps the session,
            // then 1 to 0, which disposes it. A later subscription then builds a fresh session
            // with a new id.
            source = Observable.Create<IKeyboardMouseEvents>(subscriber =>
            {
                var disposable = new CompositeDisposable();
                // This release action runs only when the subscriber disposes, and it undoes the
                // increment made below.
                Disposable.Create(() =>
                {
                    lock (gate)
                    {
                        Log.Info($"Decreased TotalRefs:{totalRefs}=>{totalRefs - 1}");
                        totalRefs--;

                        if (totalRefs > 0)
                        {
                            Log.Info($"Source is still in use, TotalRefs: {totalRefs}, source: {hook}");
                            return;
                        }

                        // A count that reaches zero while no session exists means the counting is
                        // out of step, so this throws.
                        if (hook == null)
                        {
                            throw new InvalidOperationException("Invalid state, Source is NULL");
                        }

                        Log.Info($"Disposing source: {hook}");
                        hook.Dispose();
                        // Clearing hook makes the next subscription call the factory again instead
                        // of reusing a disposed session.
                        hook = null;
                        IsActive = false;
                    }
                }).AddTo(disposable);

                lock (gate)
                {
                    Log.Info($"Increased TotalRefs: {totalRefs}=>{totalRefs + 1}");
                    totalRefs++;

                    if (hook == null)
                    {
                        Log.Info("Creating event buffer");
                        hook = eventBufferFactory();
                        Log.Info($"Created event buffer: {hook}");
                    }

                    // A factory that returns null is rejected here, before anything is emitted.
                    if (hook == null)
                    {
                        throw new InvalidOperationException("Failed to create event buffer");
                    }

                    subscriber.OnNext(hook.Source);

                    IsActive = true;
                }

                return disposable;
            });
            this.eventBufferFactory = eventBufferFactory;
        }

        /// <summary>
        /// This reads totalRefs without taking gate.
        /// </summary>
        public int RefCount => totalRefs;

        public IObservable<IKeyboardMouseEvents> Source => source;

        public bool IsActive
        {
            get => isActive;
            private set => RaiseAndSetIfChanged(ref isActive, value);
        }
    }

    private sealed class HookSession : DisposableReactiveObject
    {
        private static long serialId;

        private readonly int constructorThreadId;
        /// <summary>
        /// Field initializers run before the constructor body, and Interlocked makes the static
        /// counter give each session a distinct, increasing id, even when sessions are created on
        /// different threads.
        /// </summary>
        private readonly long id = Interlocked.Increment(ref serialId);
        private readonly string hookName;
        
        public HookSession(string hookName, IFactory<IKeyboardMouseEvents> hookFactory)
        {
            Log.Info($"Creating thread bound ApplicationEventWatcher {this}");
            
            this.hookName = hookName;
            // The native thread id is recorded so that WatcherDispose can require teardown on this
            // same thread.
            constructorThreadId = Kernel32.GetCurrentThreadId();

            Source = CreateHook(
                hookName, 
                hookFactory);

            Log.Info($"[{this}] Current thread {constructorThreadId}");

            // Tying WatcherDispose to Anchors means that disposing the session runs the thread
            // check and then disposes Source.
            Disposable.Create(WatcherDispose).AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source { get; }
        
        private static IKeyboardMouseEvents CreateHook(string hookName, IFactory<IKeyboardMouseEvents> watcherFactory)
        {
            var hook = default(IKeyboardMouseEvents);
            
            Log.Info($"{nameof(CreateHook)} started for {hookName}");
            Log.Info($"{nameof(CreateHook)} for {hookName} invoking {nameof(watcherFactory.Create)}");
            
            hook = watcherFactory.Create();
            Log.Info($"{nameof(CreateHook)} for {hookName} created hook: {hook}");
            
            return hook;
        }

        protected override void FormatToString(ToStringBuilder stringBuilder)
        {
            base.FormatToString(stringBuilder);
            stringBuilder
                .Append(", ")
                .AppendParameter("Id", id)
                .AppendParameter("HookName", hookName)
                .AppendParameter("Hook", Source)
                ;
        }

        private void WatcherDispose()
        {
            Log.Info($"[{this}] Disposing thread bound ApplicationEventWatcher");

            var currentThreadId = Kernel32.GetCurrentThreadId();
            // On a mismatch this logs a warning and throws before Source.Dispose is reached, so
            // the underlying hook stays in place.
            if (currentThreadId != constructorThreadId)
            {
                var errorMessage = $"Thread Id mismatch - constructor called from {constructorThreadId}, dispose from {currentThreadId}";
                Log.Warn(errorMessage);
                throw new InvalidOperationException($"[{this}] {errorMessage}");
            }
            
            Source.Dispose();
            Log.Info($"[{this}] Disposed thread bound ApplicationEventWatcher");
        }
    }
}
