/*
 * Hands out two shared keyboard and mouse hook sources, one system-wide and one for the
 * application, each built on first subscription and torn down when its last subscriber leaves.
 * Each RefCountedHookSource counts subscribers under a lock, caches one HookInstance and pushes
 * that instance's events object to every new subscriber. Its IsActive flag is mirrored by the
 * static Binder into SystemHookIsActive and AppHookIsActive. Subscription goes through SubscribeOn
 * with the dispatcher scheduler, so a hook's creation and disposal run on that scheduler.
 * HookInstance remembers its creating thread and throws if its source is disposed from any other
 * thread.
 */
#nullable enable
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using DynamicData.Kernel;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using PInvoke;
using WindowsHook;

namespace TordaLor.Native
{
    internal sealed class KeyboardMouseHookService : DisposableReactiveObject, IKeyboardMouseHook
    {
        /// <summary>
        /// Bindings are declared once for the type in the static constructor, then attached to each
        /// instance in the constructor.
        /// </summary>
        private static readonly Binder<KeyboardMouseHookService> Binder = new();
        private static readonly IFluentLog Log = typeof(KeyboardMouseHookService).PrepareLogger();

        private readonly RefCountedHookSource systemKeyboardMouseEvents;
        private readonly RefCountedHookSource appKeyboardMouseEvents;
        private readonly IObservable<IKeyboardMouseEvents> system;
        private readonly IObservable<IKeyboardMouseEvents> application;
        private bool systemHookIsActive;
        private bool appHookIsActive;

        static KeyboardMouseHookService()
        {
            // Keeps the public flag in step with the source's IsActive, so callers can watch
            // whether the hook is installed without touching the private sources.
            Binder.Bind(x => x.systemKeyboardMouseEvents.IsActive).To(x => x.SystemHookIsActive);
            Binder.Bind(x => x.appKeyboardMouseEvents.IsActive).To(x => x.AppHookIsActive);
        }
        
        internal KeyboardMouseHookService(
            IFactory<IKeyboardMouseEvents> systemKeyboardMouseEventsFactory,
            IFactory<IKeyboardMouseEvents> appKeyboardMouseEventsFactory,
            IScheduler dispatcherScheduler)
        {
            // The factory is only wrapped in a lambda here, so no hook exists until someone
            // subscribes. The property name is passed only to label log lines.
            systemKeyboardMouseEvents = new RefCountedHookSource(() => new HookInstance(nameof(SystemHookIsActive), systemKeyboardMouseEventsFactory)).AddTo(Anchors);
            appKeyboardMouseEvents = new RefCountedHookSource(() => new HookInstance(nameof(AppHookIsActive), appKeyboardMouseEventsFactory)).AddTo(Anchors);
            // SubscribeOn moves both the subscribe call and the later dispose onto the dispatcher
            // scheduler. The hook is therefore created and released on the same thread, which
            // HookInstance.Unsubscribe requires.
            system = systemKeyboardMouseEvents.Source.SubscribeOn(dispatcherScheduler);
            application = appKeyboardMouseEvents.Source.SubscribeOn(dispatcherScheduler);

            // Attached last, after both sources exist, because the bindings read their IsActive
            // properties.
            Binder.Attach(this).AddTo(Anchors);
        }

        /// <summary>
        /// A subscriber gets one IKeyboardMouseEvents value and no completion. Keeping the
        /// subscription keeps the hook alive, and disposing it releases this subscriber's share.
        /// </summary>
        public IObservable<IKeyboardMouseEvents> System => system;

        public IObservable<IKeyboardMouseEvents> Application => application;

        public bool SystemHookIsActive
        {
            get => systemHookIsActive;
            private set
            {
                // Returning early on an unchanged value stops repeated PropertyChanged
                // notifications when the bound source reports the same state again.
                if (systemHookIsActive == value)
                {
                    return;
                }

                systemHookIsActive = value;
                RaisePropertyChanged();
            }
        }

        public bool AppHookIsActive {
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
        /// Shares one lazily created HookInstance among all current subscribers and disposes it
        /// when the count drops back to zero.
        /// </summary>
        private sealed class RefCountedHookSource : DisposableReactiveObject
        {
            private static readonly IFluentLog Log = typeof(RefCountedHookSource).PrepareLogger();

            private readonly object gate = new();
            private readonly Func<HookInstance> factory;

            private HookInstance? cacheItem;
            /// <summary>
            /// Changed only inside gate, by the subscribe lambda and by Unsubscribe.
            /// </summary>
            private int refCount;
            
            private bool isActive;
            
            public RefCountedHookSource(Func<HookInstance> factory)
            {
                this.factory = factory;
                Source = Observable.Create<IKeyboardMouseEvents>(observer =>
                {
                    var cancellationDisposable = new CompositeDisposable();
                    // Registered before the lock is taken, so disposing the returned subscription
                    // always runs Unsubscribe and undoes the increment below.
                    Disposable.Create(Unsubscribe).AddTo(cancellationDisposable);
                    lock (gate)
                    {
                        Log.Info($"[ReferenceCountedObservable] Subscribing, refCount {refCount} => {refCount + 1}");
                        refCount++;
                        // With refCount going 0 to 1 the cache is empty and a new instance is
                        // made. Going 1 to 2 reuses the same instance, and both subscribers
                        // receive the same events object.
                        if (cacheItem == null)
                        {
                            Log.Info("Cache is empty, creating new source");
                            cacheItem = factory();
                            Log.Info($"Added new source: {cacheItem}");
                        }

                        if (cacheItem == null)
                        {
                            throw new InvalidOperationException($"Logic error, cache item cannot be empty after initialization");
                        }
                        // The cached events object is sent, and IsActive is set while still
                        // holding gate, so the flag changes in the same order as the count.
                        observer.OnNext(cacheItem.Source);
                        IsActive = true;
                    }
                    return cancellationDisposable;
                });

                void Unsubscribe()
                {
                    lock (gate)
                    {
                        Log.Info($"[ReferenceCountedObservable] Unsubscribing, refCount {refCount} => {refCount - 1}");
                        // Going 2 to 1 only logs that someone is still listening. Going 1 to 0
                        // disposes the instance and clears the cache, so the next subscriber gets
                        // a fresh hook.
                        if (--refCount <= 0)
                        {
                            if (cacheItem == null)
                            {
                                throw new InvalidOperationException("Logic error, cache item cannot be null after de-activation");
                            }
                            
                            Log.Info($"Unsubscribing from item, cacheItem: {cacheItem}");
                            // Runs on whichever thread disposed the subscription, which the
                            // SubscribeOn above makes the dispatcher.
                            cacheItem.Dispose();
                            cacheItem = null;
                            IsActive = false;
                        }
                        else
                        {
                            Log.Info($"[ReferenceCountedObservable] Someone is still listening, refCount is {refCount}, source: {cacheItem}");
                        }
                    }
                }
            }

            public int RefCount => refCount;

            public IObservable<IKeyboardMouseEvents> Source { get; }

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
                    RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// Wraps one IKeyboardMouseEvents object created from a factory. It ties disposal of that
        /// object to the thread that created it.
        /// </summary>
        private sealed class HookInstance : DisposableReactiveObject
        {
            private static long nextId;
            /// <summary>
            /// Interlocked gives each instance a distinct id even when instances are created on
            /// different threads. The id appears in log output through FormatToString.
            /// </summary>
            private readonly long id = Interlocked.Increment(ref nextId);
            private readonly int creatingThreadId;
            private readonly string name;
            private readonly IKeyboardMouseEvents source;

            public HookInstance(string name, IFactory<IKeyboardMouseEvents> sourceFactory)
            {
                Log.Info($"[ReferenceCountedObservable] ーーーーーーーーCreating new item: {this}");
                this.name = name;
                // Captured at construction so Unsubscribe can compare it with the thread that
                // performs disposal.
                creatingThreadId = Kernel32.GetCurrentThreadId();
                this.source = CreateSource(name, sourceFactory);
                Log.Info($"[ReferenceCountedObservable] ーーーーーーーーCreated new item: {this}, thread id: {creatingThreadId}");
                // Registered in Anchors, so disposing the instance reaches Unsubscribe and,
                // through it, the underlying hook.
                Disposable.Create(Unsubscribe).AddTo(Anchors);
            }

            public IKeyboardMouseEvents Source => source;
            
            private static IKeyboardMouseEvents CreateSource(string name, IFactory<IKeyboardMouseEvents> factory)
            {
                IKeyboardMouseEvents result = default!;
                Log.Info($"[{name}] Creating new hook");
                Log.Info($"[{name}] Creating new {nameof(IKeyboardMouseEvents)} using factory");
                result = factory.Create();
                Log.Info($"[{name}] Created new {nameof(IKeyboardMouseEvents)}: {result}");
                return result;
            }

            /// <summary>
            /// Provides the text used wherever the instance is interpolated into log messages: id,
            /// name and source.
            /// </summary>
            protected override void FormatToString(ToStringBuilder builder)
            {
                base.FormatToString(builder);
                builder.Append(nameof(HookInstance));
                builder.AppendParameter(nameof(id),  id);
                builder.AppendParameter(nameof(name),  name);
                builder.AppendParameter(nameof(Source), Source);
            }
            
            // ReSharper disable once InconsistentNaming
            private void Unsubscribe()
            {
                Log.Info($"[ReferenceCountedObservable] Requested to Dispose item: {this}");
                var currentThreadId = Kernel32.GetCurrentThreadId();
                // The mismatch is logged as a warning first, then the next check throws, so the
                // thread ids are recorded even if the exception is caught elsewhere.
                if (currentThreadId != creatingThreadId)
                {
                    Log.Warn($"Thread id mismatch, creating thread id: {creatingThreadId}, current thread id: {currentThreadId}");
                }
                
                if (currentThreadId != creatingThreadId)
                {
                    string errorMessage = $"Cannot DISPOSE NATIVE RESOURCE FROM NON-CREATING THREAD, item: {this}, creating thread id: {creatingThreadId}, current thread id: {currentThreadId}";
                    throw new InvalidOperationException(errorMessage);
                }
                // Reached only on the creating thread, where the events object is finally
                // disposed.
                Source.Dispose();
                Log.Info($"[ReferenceCountedObservable] ーーーーーーーーDisposed item: {this}");
            }
        }
    }
}
