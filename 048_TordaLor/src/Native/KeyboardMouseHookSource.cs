/*
 * Shares keyboard and mouse hooks between subscribers and reports whether each hook is live. Two
 * reference-counted wrappers each wrap one factory: one for system-wide events and one for
 * application events. A wrapper creates its hook on the first subscription, hands the same event
 * source to every later subscriber, and disposes the hook when the last subscription ends.
 * Subscriptions to System and Application are placed on the given scheduler. Each wrapper's
 * IsActive is mirrored into SystemHookIsActive and AppHookIsActive through a static binder
 * attached in the constructor.
 */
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

namespace TordaLor.Native
{

    internal sealed class KeyboardMouseHookSource : DisposableReactiveObject, IKeyboardMouseHooks
    {
        /// <summary>
        /// One binder is shared by all instances; the rules declared once in the static constructor
        /// only take effect for an instance after Attach is called on it.
        /// </summary>
        private static readonly Binder<KeyboardMouseHookSource> Binder = new();
        private static readonly IFluentLog Log = typeof(KeyboardMouseHookSource).PrepareLogger();

        private readonly RefCountedHook globalSharedEvents;
        private readonly RefCountedHook appSharedEvents;
        private bool systemHookIsActive;
        private bool appHookIsActive;

        static KeyboardMouseHookSource()
        {
            // Copies each private wrapper's IsActive into a read-only public property, so
            // consumers can watch hook state without reaching the wrappers.
            Binder.Bind(x => x.globalSharedEvents.IsActive).To(x => x.SystemHookIsActive);
            Binder.Bind(x => x.appSharedEvents.IsActive).To(x => x.AppHookIsActive);
        }

        internal KeyboardMouseHookSource(
            IFactory<IKeyboardMouseEvents> globalFactory,
            IFactory<IKeyboardMouseEvents> appFactory,
            IScheduler scheduler)
        {
            // The wrapper only receives a factory delegate, so no hook exists until something
            // subscribes; the strings "System" and "Application" label the instances in logs.
            // Adding it to Anchors disposes the wrapper together with this object.
            globalSharedEvents = new RefCountedHook(() => new HookInstance(nameof(System), globalFactory)).AddTo(Anchors);
            
            appSharedEvents = new RefCountedHook(() => new HookInstance(nameof(Application), appFactory)).AddTo(Anchors);

            // With SubscribeOn, both the subscription (which may create the hook) and its disposal
            // (which may destroy it) go through the scheduler. HookInstance refuses to be
            // destroyed on a thread other than its creating one, so the scheduler needs to keep
            // both on one thread.
            System = globalSharedEvents.Source.SubscribeOn(scheduler);
            Application = appSharedEvents.Source.SubscribeOn(scheduler);
            
            // Attach comes after both wrappers are assigned, because the bindings read their
            // IsActive.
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
        /// Counts live subscriptions to one hook: going from 0 to 1 creates it, further
        /// subscriptions reuse it, and returning to 0 disposes it, so the next subscription builds
        /// a fresh one.
        /// </summary>
        private sealed class RefCountedHook : DisposableReactiveObject
        {
            private static readonly IFluentLog Log = typeof(RefCountedHook).PrepareLogger(); 
            private readonly Func<HookInstance> proxyFactory;

            private readonly object gate = new();
            private HookInstance sharedKeyboardMouseEventsProxy;
            private int refCount;
            private readonly IObservable<IKeyboardMouseEvents> source;
            private bool isActive;

            public RefCountedHook(Func<HookInstance> proxyFactory)
            {
                this.proxyFactory = proxyFactory; 
                
                // Observable.Create runs SubscribeObserver once per subscriber, so each
                // subscription takes its own reference.
                source = Observable.Create<IKeyboardMouseEvents>(SubscribeObserver);
            }

            public int RefCount => refCount;
            
            public IObservable<IKeyboardMouseEvents> Source => source;
            
            public bool IsActive
            {
                get => isActive;
                private set => RaiseAndSetIfChanged(ref isActive, value);
            }

            /// <summary>
            /// Emits the shared events object once and never completes; the returned disposable
            /// releases this subscriber's reference when it is disposed.
            /// </summary>
            private IDisposable SubscribeObserver(IObserver<IKeyboardMouseEvents> observer)
            {
                var disposables = new CompositeDisposable();
                // The unsubscribe action is registered before the lock is taken; if the factory
                // throws after refCount was raised, the count is lowered again before the
                // exception propagates.
                Disposable.Create(Unsubscribe).AddTo(disposables);

                lock (gate)
                {
                    Log.Info($"[HOOK ACTIVATOR] Activating hook {refCount} -> {refCount + 1}");
                    // Example: with two subscribers the count goes 0 to 1, which creates the hook,
                    // then 1 to 2, which reuses it.
                    refCount += 1;

                    if (sharedKeyboardMouseEventsProxy == null)
                    {
                        Log.Info("[HOOK ACTIVATOR] Creating hook");
                        try
                        {
                            sharedKeyboardMouseEventsProxy = proxyFactory();
                        }
                        catch
                        {
                            refCount -= 1;
                            throw;
                        }
                        Log.Info($"[HOOK ACTIVATOR] Hook activated, source: {sharedKeyboardMouseEventsProxy}");
                    }

                    // Reached when the factory returned null instead of throwing.
                    if (sharedKeyboardMouseEventsProxy == null)
                    {
                        throw new InvalidOperationException("Shared proxy cannot be null");
                    }
                    
                    // OnNext runs while the lock is held, so the observer's handler finishes
                    // before another thread can subscribe or unsubscribe.
                    observer.OnNext(sharedKeyboardMouseEventsProxy.Source);

                    // Set on every subscription, but RaiseAndSetIfChanged only notifies on the
                    // change from false to true.
                    IsActive = true;
                }

                return disposables;
            }

            private void Unsubscribe()
            {
                lock (gate)
                {
                    Log.Info($"[HOOK ACTIVATOR] Deactivating hook, refcount {refCount} -> {refCount - 1}");
                    refCount -= 1;

                    // Continuing the example, disposing one subscription leaves 1 and keeps the
                    // hook; disposing the second reaches 0 and tears it down.
                    if (refCount <= 0)
                    {
                        if (sharedKeyboardMouseEventsProxy == null)
                        {
                            throw new InvalidOperationException("[HOOK ACTIVATOR] Shared proxy is null !!!");
                        }
                        
                        Log.Info($"[HOOK ACTIVATOR] Hook deactivated, source: {sharedKeyboardMouseEventsProxy}");

                        // Disposing runs HookInstance.DestroyHook through its Anchors; the field
                        // is then cleared so the next subscription's null check builds a new hook.
                        sharedKeyboardMouseEventsProxy.Dispose();
                        sharedKeyboardMouseEventsProxy = null;
                        IsActive = false;
                    }
                    else
                    {
                        Log.Info($"[HOOK ACTIVATOR] Hook is still in use, refcount: {refCount}, source: {sharedKeyboardMouseEventsProxy}");
                    }
                }
            }
        }

        private sealed class HookInstance : DisposableReactiveObject
        {
            /// <summary>
            /// Shared by all instances; Interlocked.Increment gives each instance a distinct id,
            /// starting at 1, even when instances are created on several threads.
            /// </summary>
            private static long IdGenerator;

            private readonly int threadId;
            private readonly string sourceName;
            private readonly IKeyboardMouseEvents source;
            private readonly long id = Interlocked.Increment(ref IdGenerator);

            public HookInstance(string sourceName, IFactory<IKeyboardMouseEvents> keyboardMouseEventsFactory)
            {
                Log.Info($"[HOOK-SHARED] new shared hook #{this}");
                    
                // Records the creating thread so DestroyHook can require teardown on that same
                // thread.
                threadId = PInvoke.Kernel32.GetCurrentThreadId();
                this.sourceName = sourceName; 
                this.source = GenerateHook(sourceName, keyboardMouseEventsFactory);
                Log.Info($"[HOOK-SHARED] created shared hook {this}, threadId: {threadId}");
                    
                // Registered in Anchors so that disposing this instance runs DestroyHook.
                Disposable.Create(DestroyHook).AddTo(Anchors);
            }

            public IKeyboardMouseEvents Source => source;
            
            private static IKeyboardMouseEvents GenerateHook(string sourceName, IFactory<IKeyboardMouseEvents> factory)
            {
                Log.Info("[HOOK-SHARED] generate hook, source: " + sourceName + ", starting");
                Log.Info($"[HOOK-SHARED] generating hook #{sourceName} using factory");
                
                var result = factory.Create();
                    
                Log.Info($"[HOOK-SHARED] generated hook #{sourceName} using factory, result: {result}");

                return result;
            }

            /// <summary>
            /// Supplies the text used wherever the instance is interpolated into log messages as
            /// {this}.
            /// </summary>
            protected override void FormatToString(ToStringBuilder builder)
            {
                base.FormatToString(builder);

                builder.Append("SharedHook");
                builder.AppendParameter("Id", id);
                builder.AppendParameter("SourceName", sourceName);
                builder.AppendParameter("Source", Source);
            }

            private void DestroyHook()
            {
                Log.Info($"[HOOK-SHARED] Destroy hook {this}");

                var currentThreadId = PInvoke.Kernel32.GetCurrentThreadId();
                // The check comes before Source.Dispose, so on a mismatch the underlying hook is
                // left in place and the exception reaches whoever disposed this instance.
                if (currentThreadId != threadId)
                {
                    Log.Warn($"Cannot destroy shared hook since it's running on different thread. Initial: {threadId}, current: {currentThreadId}");
                    throw new InvalidOperationException($"[HOOK-SHARED] Cannot destroy shared hook {this} since it's running on different thread. Initial: {threadId}, current: {currentThreadId}");
                }

                // Disposes the events object returned by the factory, which is the step that
                // releases the hook itself.
                Source.Dispose();
                Log.Info($"[HOOK-SHARED] Destroyed shared hook {this}");
            }
        }
    }
}
