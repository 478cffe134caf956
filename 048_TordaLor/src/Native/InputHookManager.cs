/*
 * Hands out two shared keyboard-and-mouse hooks, one for the whole system and one for the
 * application. Each hook is created on its first subscription and torn down when its last
 * subscriber leaves. Each SharedResource counts subscribers under a lock and builds a
 * SharedHookSource through the injected factory when that count leaves zero. Both observables are
 * subscribed on the main scheduler, and SharedHookSource checks the thread id when it is disposed.
 * The resources' IsActive flags are mirrored into SystemHookIsActive and AppHookIsActive through a
 * static binder.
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

namespace TordaLor.Native
{
    internal sealed class InputHookManager : DisposableReactiveObject, IHookEventSource
    {
        private static readonly IFluentLog Log = typeof(InputHookManager).PrepareLogger();
        private static readonly Binder<InputHookManager> Binder = new();

        private readonly SharedResource systemMouseKeyboardHookSource;
        private readonly SharedResource appMouseKeyboardHookSource;
        private readonly IObservable<IKeyboardMouseEvents> systemHookSource;
        private readonly IObservable<IKeyboardMouseEvents> appHookSource;
        private bool systemHookIsActive;
        private bool appHookIsActive;

        static InputHookManager()
        {
            // The binding expressions are declared once per type, and each instance only follows
            // them after Binder.Attach is called in the constructor.
            Binder.Bind(x => x.systemMouseKeyboardHookSource.IsActive).To(x => x.SystemHookIsActive);
            Binder.Bind(x => x.appMouseKeyboardHookSource.IsActive).To(x => x.AppHookIsActive);
        }

        internal InputHookManager(
            IFactory<IKeyboardMouseEvents> globalFactory,
            IFactory<IKeyboardMouseEvents> appFactory,
            IScheduler mainScheduler)
        {
            systemMouseKeyboardHookSource = new SharedResource(() => new SharedHookSource("systemMouseKeyboardHookSource", globalFactory)).AddTo(Anchors);
            appMouseKeyboardHookSource = new SharedResource(() => new SharedHookSource("appMouseKeyboardHookSource", appFactory)).AddTo(Anchors);
            // SubscribeOn moves the subscribe call, which may create the hook, and the later
            // dispose, which may destroy it, onto mainScheduler. A subscriber on another thread
            // would otherwise risk the thread-id check in SharedHookSource throwing
            // InvalidOperationException.
            appHookSource = appMouseKeyboardHookSource.Source.SubscribeOn(mainScheduler);
            systemHookSource = systemMouseKeyboardHookSource.Source.SubscribeOn(mainScheduler);
            // Attached only after both resources exist, because the bindings read their IsActive.
            // Disposing Anchors detaches the bindings along with the two resources.
            Binder.Attach(this).AddTo(Anchors);
        }

        public IObservable<IKeyboardMouseEvents> System => systemHookSource;

        public IObservable<IKeyboardMouseEvents> Application => appHookSource;

        public bool SystemHookIsActive
        {
            get => systemHookIsActive;
            private set
            {
                // This equality guard keeps PropertyChanged from being raised when the resource
                // reports the same state again.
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

        private sealed class SharedHookSource : DisposableReactiveObject
        {
            private static long globalHookId;

            private readonly int threadId;
            private readonly string threadName;
            /// <summary>
            /// Each instance takes the next value from a process-wide counter. The first hook gets
            /// 1, and a hook rebuilt after teardown gets a new id, which tells them apart in logs.
            /// </summary>
            private readonly long hookId = Interlocked.Increment(ref globalHookId);
            
            public SharedHookSource(string name, IFactory<IKeyboardMouseEvents> factory)
            {
                Log.Info($"Creating hook source: {this}");
                
                threadName = name;
                // Records the creating thread so the dispose action below can compare against it.
                threadId = Kernel32.GetCurrentThreadId();

                Source = CreateHook(name, factory);
                Log.Info($"Created hook source: {this}, threadId = {threadId}");

                // Teardown runs when Anchors is disposed. On any thread other than the creating
                // one, it throws instead of disposing Source.
                Disposable.Create(() =>
                {
                    Log.Info($"Disposing hook source: {this}");
                    var currentThreadId = Kernel32.GetCurrentThreadId();

                    if (currentThreadId != threadId)
                    {
                        Log.Warn($"Thread did switch on destroy, before: {threadId} now: {currentThreadId}");
                        throw new InvalidOperationException($"Hook source {this} must be disposed on thread {threadId} now: {currentThreadId}");
                    }
                    
                    Source.Dispose();
                    Log.Info($"Disposed hook source: {this}");
                })
                    .AddTo(Anchors);
            }

            public IKeyboardMouseEvents Source { get; }

            private static IKeyboardMouseEvents CreateHook(string name, IFactory<IKeyboardMouseEvents> factory)
            {
                Log.Info("[" + name + "] Creating hook...");
                Log.Info($"[{name}] Initializing SOURCE hook...");
                var result = factory.Create();
                Log.Info($"[{name}] SOURCE hook initialized: {result}");
                return result;
            }

            protected override void FormatToString(ToStringBuilder builder)
            {
                base.FormatToString(builder);
                builder.Append("}");
                builder.AppendParameter(nameof(hookId), hookId);
                builder.AppendParameter(nameof(threadName), threadName);
                builder.AppendParameter(nameof(Source), Source);
            }
        }

        private sealed class SharedResource : DisposableReactiveObject
        {
            private static readonly IFluentLog Log = typeof(SharedResource).PrepareLogger();
            private readonly Func<SharedHookSource> factory;
            private readonly object gate = new();
            private readonly IObservable<IKeyboardMouseEvents> source;
            private SharedHookSource instance;
            private int refCount;
            private bool isActive;

            public SharedResource(Func<SharedHookSource> factory)
            {
                this.factory = factory;

                // Each subscriber receives exactly one value, the shared hook, and never
                // OnCompleted. Example: A subscribes, refCount goes from 0 to 1 and the instance
                // is created. B subscribes, the count goes to 2 and B reuses it. A leaves, the
                // count drops to 1 and the instance is kept. B leaves, the count drops to 0, the
                // instance is disposed and IsActive is cleared. A later subscriber builds a fresh
                // instance with a new hookId.
                source = Observable.Create<IKeyboardMouseEvents>((observer) =>
                {
                    var subscription = new CompositeDisposable();

                    // The release action sits in the returned composite, so it runs when this
                    // subscriber disposes its subscription.
                    Disposable.Create(() =>
                        {
                            // Uses the same gate as the subscribe path, so a count change and the
                            // create or destroy it causes happen together.
                            lock (gate)
                            {
                                Log.Info($"Subscription to shared hook destroyed, current refCount = {refCount}, new refCount = {refCount - 1}");
                                refCount--;
                                if (refCount <= 0)
                                {
                                    if (instance == null)
                                    {
                                        throw new InvalidOperationException("Instance is NULL, can't unsubscribe from nothing");
                                    }
                                    Log.Info($"Destroying underlying shared hook instance: {instance}");
                                    instance.Dispose();
                                    // Cleared so the next subscription calls the factory again
                                    // instead of reusing a disposed hook.
                                    instance = null;
                                    IsActive = false;
                                }
                                else
                                {
                                    Log.Info($"Shared hook is still in use, refCount = {refCount}, keeping instance: {instance}");
                                }
                            }
                        })
                        .AddTo(subscription);

                    lock (gate)
                    {
                        Log.Info($"Subscription to shared hook set, current refCount = {refCount}, new refCount = {refCount + 1}");
                        refCount++;
                        if (instance == null)
                        {
                            Log.Info($"Creating new instance via factory...");
                            instance = factory();
                            Log.Info($"Factory created new instance: {instance}");
                        }

                        if (instance == null)
                        {
                            throw new InvalidOperationException("Instance is NULL, can't subscribe to it");
                        }

                        // Emitted while the lock is held, so a concurrent release cannot dispose
                        // the instance between lookup and delivery.
                        observer.OnNext(instance.Source);
                        IsActive = true;
                    }

                    return subscription;
                });
            }

            public int RefCount => refCount;

            public IObservable<IKeyboardMouseEvents> Source => source;

            public bool IsActive
            {
                get => isActive;
                // Raised only on a real change, and the manager's bindings forward it to
                // SystemHookIsActive or AppHookIsActive.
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
    }
}
