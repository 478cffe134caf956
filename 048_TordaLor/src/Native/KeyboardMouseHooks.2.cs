/*
 * Shares one keyboard and mouse hook among many subscribers for each of two scopes, system and
 * application, creating the hook on the first subscription and disposing it when the last one goes
 * away. Each RefCountedHook counts subscriptions under a lock and builds a HookInstance through a
 * factory when none exists. A HookInstance disposes its events source only from the thread that
 * built it. The public observables subscribe through a callback scheduler, which schedules both
 * subscription and its disposal there. The activity of each hook is mirrored into the outer
 * SystemHookIsActive and AppHookIsActive properties through a binder.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using PInvoke;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using WindowsHook;
using PropertyBinder;
using TordaLor.Logging;

 namespace TordaLor.Native;

 /// <summary>
 /// Everything held in Anchors, including both reference-counted hooks and the binder attachment,
 /// is released when this object is disposed.
 /// </summary>
 internal sealed class KeyboardMouseHooks : DisposableReactiveObject, IKeyboardMouseHooks
    {
        private sealed class RefCountedHook : DisposableReactiveObject
        {
            private static readonly IFluentLog Log = typeof(RefCountedHook).PrepareLogger();

            /// <summary>
            /// Called under the lock only when no hook exists, so at most one HookInstance is alive
            /// per RefCountedHook at a time.
            /// </summary>
            private readonly Func<HookInstance> factory;
            private readonly object gate = new object();
            private HookInstance hook;
            /// <summary>
            /// Counts live subscriptions to Source; it is read and written only inside the lock,
            /// apart from the unlocked RefCount getter.
            /// </summary>
            private int refCount;
            private readonly IObservable<IKeyboardMouseEvents> source;
            private bool isActive;

            public RefCountedHook(Func<HookInstance> factory)
            {
                this.factory = factory;
                // Each subscriber gets exactly one value, the shared hook's events source, and no
                // completion; the hook lives for as long as the subscription is held.
                source = Observable.Create<IKeyboardMouseEvents>(
                    observer =>
                    {
                        var disposable = new CompositeDisposable();
                        // The teardown is added to the composite before the hook is acquired, so
                        // disposing the returned subscription always runs the decrement below.
                        Disposable.Create(() =>
                        {
                            lock (gate)
                            {
                                Log.Info($"Reference count changed {refCount} -> {refCount - 1}");
                                refCount--;
                                // For example, with two subscribers the first disposal takes the
                                // count from 2 to 1 and returns here, leaving the hook running;
                                // the second takes it from 1 to 0 and falls through to dispose it.
                                if (refCount > 0)
                                {
                                    Log.Info($"Reusing Hook, reference count: {refCount} [Hook: {hook}]");
                                    return;
                                }

                                // Reaching zero with no hook means a decrement had no matching
                                // increment, so it fails loudly instead of passing silently.
                                if (hook == null)
                                {
                                    throw new InvalidOperationException("Inconsistent state, hook is NULL on Disposing Hook");
                                }
                                
                                Log.Info($"Disposing Hook {hook}");
                                hook.Dispose();
                                hook = null;
                                IsActive = false;
                            }
                        }).AddTo(disposable);   
                        
                            // Acquisition runs synchronously during subscription: the count goes
                            // from 0 to 1 and builds the hook, while later subscribers only raise
                            // the count and reuse it.
                            lock (gate)
                            {
                                refCount++;
                                Log.Info($"Reference count changed {refCount - 1} -> {refCount}");
                                if (hook == null)
                                {
                                    Log.Info("Creating new instance of system hook, hook is NULL");
                                    hook = factory();
                                    Log.Info($"Hook created OK; hook: {hook}");
                                }
            
                                if (hook == null)
                                {
                                    throw new InvalidOperationException("Inconsistent state, hook is NULL");
                                }
                                
                                // The value is emitted while the lock is held, so a concurrent
                                // disposal cannot tear the hook down between creation and
                                // delivery.
                                observer.OnNext(hook.Source);
                                IsActive = true;
                            }
                        return disposable;
                    });
            }

            public int RefCount => refCount;

            public IObservable<IKeyboardMouseEvents> Source => source;

            /// <summary>
            /// Raises a change only on a real transition, which the outer class binds to its own
            /// activity flags.
            /// </summary>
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
        /// Wraps one events source built by a factory and records the creating thread so that
        /// disposal can be checked against it.
        /// </summary>
        private sealed class HookInstance : DisposableReactiveObject
        {
            /// <summary>
            /// Shared across all instances; Interlocked.Increment gives each one a distinct id even
            /// when they are built on different threads.
            /// </summary>
            private static long idCounter;
            private readonly int creatorThreadId;
            private readonly long id;
            private readonly string name;
            private readonly IKeyboardMouseEvents source;

            public HookInstance(string name, IFactory<IKeyboardMouseEvents> instanceFactory)
            {
                id = Interlocked.Increment(ref idCounter);
                Log.Info($"Creating new {this}");
                // Taken from the native thread id, not the managed one, because the check at
                // disposal compares this same kind of id.
                creatorThreadId = Kernel32.GetCurrentThreadId();
                this.name = name;
                source = Create(name, instanceFactory);
                Log.Info($"Created new {this}, creator thread ID: {creatorThreadId}");
                // The source is disposed through Anchors, so disposing this instance routes
                // through the thread check below.
                Disposable.Create(DisposeOnSameThread).AddTo(Anchors);
            }

            public IKeyboardMouseEvents Source => source;

            private static IKeyboardMouseEvents Create(string name, IFactory<IKeyboardMouseEvents> instanceFactory)
            {
                IKeyboardMouseEvents instance = null;
                Log.Info("[" + name + "] Hook is being created...");
                Log.Info($"[{name}] Creating {nameof(IKeyboardMouseEvents)}...");
                instance = instanceFactory.Create();
                Log.Info($"[{name}] Created {nameof(IKeyboardMouseEvents)}: {instance}");
                return instance;
            }

            protected override void FormatToString(ToStringBuilder builder)
            {
                base.FormatToString(builder);
                builder.Append("disposed");
                builder.AppendParameter("id", id);
                builder.AppendParameter(nameof(name), name);
                builder.AppendParameter(nameof(Source), Source);
            }

            private void DisposeOnSameThread()
            {
                var currentThreadId = Kernel32.GetCurrentThreadId();
                Log.Info($"Disposing {this}");
                // Disposing from any other thread throws before the source is disposed, so the
                // source stays alive and the exception reaches whoever disposed the hook.
                if (currentThreadId != creatorThreadId)
                {
                    Log.Warn($"I shouldn't dispose this object, because it must be created/disposed from the same thread, Creator thread ID: {creatorThreadId}, Current thread ID: {currentThreadId}");
                    throw new InvalidOperationException($"Invalid Threading state of {this}, object should be created and disposed from the same thread, " +
                                                        $"please report this issue to developer, Creator thread ID: {creatorThreadId}, Current thread ID: {currentThreadId}");
                }

                Source.Dispose();
                Log.Info($"Disposed {this}");
            }
        }

        private static readonly Binder<KeyboardMouseHooks> Binder = new Binder<KeyboardMouseHooks>();
        private static readonly IFluentLog Log = typeof(KeyboardMouseHooks).PrepareLogger();

        private readonly RefCountedHook systemHook;
        private readonly RefCountedHook appHook;
        private readonly IObservable<IKeyboardMouseEvents> system;
        private readonly IObservable<IKeyboardMouseEvents> application;
        private bool systemHookIsActive;
        private bool appHookIsActive;

        /// <summary>
        /// Bindings are declared once per type here; each instance turns them on through
        /// Binder.Attach in its constructor.
        /// </summary>
        static KeyboardMouseHooks()
        {
            Binder.Bind(x => x.systemHook.IsActive).To(x => x.SystemHookIsActive);
            Binder.Bind(x => x.appHook.IsActive).To(x => x.AppHookIsActive);
        }

        /// <summary>
        /// Each scope gets its own RefCountedHook and factory, so the system and application hooks
        /// are counted and disposed independently.
        /// </summary>
        internal KeyboardMouseHooks(IFactory<IKeyboardMouseEvents> systemHookFactory, IFactory<IKeyboardMouseEvents> appHookFactory, IScheduler callbackScheduler)
        {
            systemHook = new RefCountedHook(() => new HookInstance("System Hook", systemHookFactory)).AddTo(Anchors);
            appHook = new RefCountedHook(() => new HookInstance("App Hook", appHookFactory)).AddTo(Anchors);
            Binder.Attach(this).AddTo(Anchors);
            
            // SubscribeOn schedules both the subscription, which may create the hook, and its
            // disposal, which may destroy it, on callbackScheduler, so the same-thread check in
            // HookInstance holds only if that scheduler runs creation and disposal on one thread.
            system = systemHook.Source.SubscribeOn(callbackScheduler);
            application = appHook.Source.SubscribeOn(callbackScheduler);
        }
        
        public IObservable<IKeyboardMouseEvents> System => system;

        public IObservable<IKeyboardMouseEvents> Application => application;

        /// <summary>
        /// Set only by the binding from systemHook.IsActive; it is true while at least one
        /// subscription to System is alive.
        /// </summary>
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
                RaisePropertyChanged(nameof(SystemHookIsActive));
            }
        }

        /// <summary>
        /// Set only by the binding from appHook.IsActive; it changes only when the application hook
        /// is created or disposed, not on every subscription.
        /// </summary>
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
    }
