/*
 * Shares keyboard and mouse event hooks among subscribers, keeping one system-wide source and one
 * application source. Each RefCountedHookSource builds a HookInstance on its first subscription
 * and hands the same hook to every later subscriber. When the last subscription is disposed, it
 * disposes the hook. Subscription and disposal run on the supplied scheduler, and a HookInstance
 * throws if it is released on any thread other than the one that created it. Static bindings copy
 * each source's IsActive into the service's public SystemHookIsActive and AppHookIsActive flags.
 */
using System;
using System.Linq;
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
using Disposable = System.Reactive.Disposables.Disposable;

#nullable enable
namespace TordaLor.Native
{
    internal sealed class KeyboardMouseHookService : DisposableReactiveObject, IKeyboardMouseHookService
    {
        private static readonly Binder<KeyboardMouseHookService> Binder = new Binder<KeyboardMouseHookService>();
        private static readonly IFluentLog Log = typeof(KeyboardMouseHookService).PrepareLogger();

        private readonly RefCountedHookSource systemHookSource;
        private readonly RefCountedHookSource appHookSource;

        private readonly IObservable<IKeyboardMouseEvents> system;
        private readonly IObservable<IKeyboardMouseEvents> application;
        private bool systemHookIsActive;
        private bool appHookIsActive;

        static KeyboardMouseHookService()
        {
            // These bindings are declared once for the type and take effect per instance when the
            // constructor attaches the binder. After that, a change to a source's IsActive is
            // pushed into the matching public flag.
            Binder.Bind(x => x.systemHookSource.IsActive).To(x => x.SystemHookIsActive);
            Binder.Bind(x => x.appHookSource.IsActive).To(x => x.AppHookIsActive);
        }

        internal KeyboardMouseHookService(
            IFactory<IKeyboardMouseEvents> systemEventsFactory,
            IFactory<IKeyboardMouseEvents> appEventsFactory,
            IScheduler sourceScheduler)
        {
            // The factory is only a lambda, so no hook exists until someone subscribes.
            // AddTo(Anchors) ties each source's lifetime to this service.
            systemHookSource = new RefCountedHookSource(() => new HookInstance("Windows.Hook:System", systemEventsFactory)).AddTo(Anchors);
            appHookSource = new RefCountedHookSource(() => new HookInstance("Windows.Hook:Application", appEventsFactory)).AddTo(Anchors);

            // SubscribeOn runs both the subscribe call and the later dispose on sourceScheduler.
            // This keeps hook creation (the factory call in Subscribe) and hook release
            // (Unsubscribe) on that scheduler, which HookInstance.Release checks by thread ID.
            system = systemHookSource.Source.SubscribeOn(sourceScheduler);
            application = appHookSource.Source.SubscribeOn(sourceScheduler);

            Binder.Attach(this).AddTo(Anchors);
        }

        public IObservable<IKeyboardMouseEvents> System => system;

        public IObservable<IKeyboardMouseEvents> Application => application;

        public bool SystemHookIsActive
        {
            get { return systemHookIsActive; }
            private set
            {
                // The early return means PropertyChanged is raised only on a real change, so
                // repeated binder updates with the same value stay silent.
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
            get { return appHookIsActive; }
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

        private sealed class RefCountedHookSource : DisposableReactiveObject
        {
            private static readonly IFluentLog Log = typeof(RefCountedHookSource).PrepareLogger();

            private readonly Func<HookInstance> sourceFactory;

            private readonly object gate = new object();
            private HookInstance? current;
            private int refCount;
            private readonly IObservable<IKeyboardMouseEvents> source;
            private bool isActive;

            public RefCountedHookSource(Func<HookInstance> factory)
            {
                this.sourceFactory = factory;
                // Each subscriber gets exactly one OnNext carrying the shared hook, and the
                // sequence never completes. The returned CompositeDisposable wraps Unsubscribe, so
                // disposing the subscription is what lowers the count.
                this.source = Observable.Create<IKeyboardMouseEvents>(
                    observer =>
                    {
                        var anchors = new CompositeDisposable();
                        Disposable.Create(Unsubscribe).AddTo(anchors);

                        lock (gate)
                        {
                            Log.Info($"Attaching new subscriber to hook source (refcount: {refCount}=>{refCount + 1})");
                            // Example: the first subscriber moves refCount from 0 to 1 and, since
                            // current is null, creates the hook. A second subscriber moves it from
                            // 1 to 2 and receives the same current.Source without creating
                            // another.
                            refCount++;
                            if (current == null)
                            {
                                Log.Info("Creating new hook source");
                                current = factory();
                                Log.Info($"Using hook source {current}");
                            }

                            if (current == null)
                            {
                                throw new InvalidOperationException("Could not subscribe to hook source");
                            }
                            observer.OnNext(current.Source);
                            // This is set inside the lock, so the PropertyChanged it raises, and
                            // the binder update that follows, run while gate is held.
                            IsActive = true;
                        }

                        return anchors;
                    });
            }

            public int RefCount => refCount;

            public IObservable<IKeyboardMouseEvents> Source => source;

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

            private void Unsubscribe()
            {
                lock (gate)
                {
                    Log.Info($"Disposing current subscription to hook source (refcount: {refCount}=>{refCount - 1})");
                    refCount--;
                    Log.Info($"Hook source refcount is now {refCount}, current hook source: {current}");
                    // Example: with refCount at 2, the first dispose drops it to 1 and returns
                    // with the hook still alive. The second dispose drops it to 0 and falls
                    // through to release.
                    if (refCount > 0)
                    {
                        return;
                    }

                    if (current == null)
                    {
                        throw new InvalidOperationException("Subscribe/dispose calls mismatch");
                    }

                    Log.Info($"Releasing current hook source {current}");
                    // Disposing current triggers HookInstance.Release through its Anchors.
                    // Clearing the field afterwards makes the next subscriber create a fresh
                    // instance rather than reuse a disposed one.
                    current.Dispose();
                    current = null;
                    IsActive = false;
                }
            }
        }

        private sealed class HookInstance : DisposableReactiveObject
        {
            /// <summary>
            /// The counter is static, so it is shared by every HookInstance of both sources.
            /// Interlocked.Increment gives each instance a distinct, increasing id even if two are
            /// built at once on different threads.
            /// </summary>
            private static long hookCounter;
            private readonly int threadId;
            private readonly string name;
            private readonly IKeyboardMouseEvents hook;
            private readonly long id = Interlocked.Increment(ref hookCounter);

            public HookInstance(string name, IFactory<IKeyboardMouseEvents> factory)
            {
                Log.Info($"[new {this}");
                this.name = name;
                // The creating thread's ID is stored so that Release can compare it with the
                // thread doing the disposal.
                this.threadId = Kernel32.GetCurrentThreadId();
                this.hook = CreateHook(name, factory);
                Log.Info($"Hook source {this}, sources thread ID: {threadId}");
                // Release is registered in Anchors, so it runs when this instance is disposed by
                // RefCountedHookSource.Unsubscribe.
                Disposable.Create(Release).AddTo(Anchors);
            }

            public IKeyboardMouseEvents Source => hook;

            private static IKeyboardMouseEvents CreateHook(string name, IFactory<IKeyboardMouseEvents> factory)
            {
                Log.Info($"[[{name}]] Attempting to create a new hook");
                Log.Info($"[[{name}]] Invoking hook factory");
                // An exception from the factory propagates out of the HookInstance constructor and
                // then out of the subscribing call in RefCountedHookSource.
                var hook = factory.Create();
                Log.Info($"[[{name}]] Successfully created a hook {hook}");
                return hook;
            }

            protected override void FormatToString(ToStringBuilder builder)
            {
                base.FormatToString(builder);
                builder.Append("Hook");
                builder.AppendParameter("RefCount", id);
                builder.AppendParameter("Name", name);
                builder.AppendParameter("Source", Source);
            }

            private void Release()
            {
                Log.Info($"Releasing current hook {this}");
                var currentThreadId = Kernel32.GetCurrentThreadId();
                // The check comes before the underlying hook is disposed. On a thread mismatch,
                // the exception leaves that hook undisposed and propagates to whoever disposed
                // this instance.
                if (threadId != currentThreadId)
                {
                    Log.Warn($"Releasing hook from another thread, expected: {threadId}, actual: {currentThreadId}");
                    throw new InvalidOperationException($"Hook {this} must be released on the thread it was created on: {threadId}, actual: {currentThreadId}");
                }

                ((IDisposable)Source).Dispose();
                // This message is reached only after the underlying hook's Dispose returns without
                // throwing.
                Log.Info($"Released {this}");
            }
        }
    }
}
