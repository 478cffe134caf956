/*
 * Shares keyboard and mouse event sources among many subscribers by reference counting, with one
 * source for global input and one for the application. Each HookSubscription creates a
 * HookInstance on its first subscriber, hands the same events object to every later subscriber,
 * and disposes it when the last one leaves. The public observables use SubscribeOn, so both
 * creation and disposal run on the given scheduler. This matters because a HookInstance records
 * the thread that created it and refuses to be disposed from any other thread. A static binder
 * copies each subscription's IsActive into the outer change-notifying properties.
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
    internal sealed class KeyboardMouseHook : DisposableReactiveObject, IKeyboardMouseHookService
    {
        /// <summary>
        /// The binding rules are declared once in the static constructor and shared by all
        /// instances; Attach in the constructor connects them to a specific object.
        /// </summary>
        private static readonly Binder<KeyboardMouseHook> Binder = new Binder<KeyboardMouseHook>();
        private static readonly IFluentLog Log = typeof(KeyboardMouseHook).PrepareLogger();
        private readonly HookSubscription systemSubscription;
        private readonly HookSubscription appSubscription;
        private bool systemHookIsActive;
        private bool appHookIsActive;

        static KeyboardMouseHook()
        {
            Binder.Bind(x => x.systemSubscription.IsActive).To(x => x.SystemHookIsActive);
            Binder.Bind(x => x.appSubscription.IsActive).To(x => x.AppHookIsActive);
        }

        internal KeyboardMouseHook(IFactory<IKeyboardMouseEvents> systemFactory, IFactory<IKeyboardMouseEvents> appFactory, IScheduler scheduler)
        {
            // The lambdas delay creating a hook until something subscribes. The names "global" and
            // "app" appear only in log output and ToString.
            systemSubscription = new HookSubscription(() => new HookInstance("global", systemFactory)).AddTo(Anchors);
            appSubscription = new HookSubscription(() => new HookInstance("app", appFactory)).AddTo(Anchors);
            // In Rx, SubscribeOn schedules both the subscribe call and the later dispose call, so
            // the Create body below and its release action run on the scheduler.
            System = systemSubscription.Source.SubscribeOn(scheduler);
            Application = appSubscription.Source.SubscribeOn(scheduler);
            // Attach runs after both subscriptions exist because the bindings read their IsActive.
            // The attachment is disposed together with Anchors.
            Binder.Attach(this).AddTo(Anchors);
        }

        public IObservable<IKeyboardMouseEvents> System { get; }

        public IObservable<IKeyboardMouseEvents> Application { get; }

        public bool SystemHookIsActive
        {
            get => systemHookIsActive;
            private set
            {
                // Returning early on an equal value keeps PropertyChanged from firing twice for
                // the same state.
                if (systemHookIsActive == value)
                {
                    return;
                }

                systemHookIsActive = value;
                RaisePropertyChanged(nameof(SystemHookIsActive));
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
                RaisePropertyChanged(nameof(AppHookIsActive));
            }
        }
        
        /// <summary>
        /// Example: the first subscriber creates the instance and sets refCount to 1. A second
        /// subscriber reuses it, giving 2. Disposing one subscriber drops the count to 1 and keeps
        /// the instance. Disposing the other drops it to 0, which disposes the instance and clears
        /// IsActive.
        /// </summary>
        private sealed class HookSubscription : DisposableReactiveObject
        {
            private static readonly IFluentLog Log = typeof(HookSubscription).PrepareLogger();
            private readonly Func<HookInstance> instanceFactory;
            private readonly object gate = new object();
            private HookInstance instance;
            /// <summary>
            /// refCount changes only under gate. RefCount reads it without the lock.
            /// </summary>
            private int refCount;
            private bool isActive;

            public HookSubscription(Func<HookInstance> instanceFactory)
            {
                this.instanceFactory = instanceFactory;
                Source = Observable.Create<IKeyboardMouseEvents>(
                    observer =>
                    {
                        var anchors = new CompositeDisposable();
                        // The release action is built before the count rises, so it always pairs
                        // with the increment below. If the factory throws after refCount++,
                        // the count is brought back down before the exception propagates.
                        Disposable.Create(() =>
                        {
                            lock (gate)
                            {
                                Log.Info($"Decrease ref count from {refCount} to {refCount - 1}");
                                refCount--;
                                // While any subscriber remains, the shared instance stays alive.
                                if (refCount > 0)
                                {
                                    Log.Info($"Ref count is still {refCount}, keeping subscription {instance}");
                                    return;
                                }

                                if (instance == null)
                                {
                                    // If the count reaches zero while no instance exists, the
                                    // dispose path throws this error.
                                    throw new InvalidOperationException("No current subscription, nothing to remove");
                                }

                                Log.Info($"Removing subscription {instance}");
                                // This runs HookInstance.HandleDispose, which succeeds only on the
                                // thread that created the instance.
                                instance.Dispose();
                                instance = null;
                                IsActive = false;
                            }
                        }).AddTo(anchors);
                        lock (gate)
                        {
                            Log.Info($"Increase ref count from {refCount} to {refCount + 1}");
                            refCount++;

                            // Only the first subscriber, or the first one after all earlier
                            // subscribers left, pays the cost of creating a hook.
                            if (instance == null)
                            {
                                Log.Info("Creating new subscription...");
                                try
                                {
                                    instance = this.instanceFactory();
                                }
                                catch
                                {
                                    refCount--;
                                    throw;
                                }
                                Log.Info($"New subscription: {instance}");
                            }

                            // This rejects a factory that returns null.
                            if (instance == null)
                            {
                                throw new InvalidOperationException("Subscription creation failed");
                            }
                            // Each observer receives exactly one value, the shared events object,
                            // and never a completion. The sequence stays open until the subscriber
                            // disposes its subscription.
                            observer.OnNext(instance.Source);
                            // IsActive is changed while gate is held, so the change notification
                            // and the outer binding run under the lock.
                            IsActive = true;
                        }

                        return anchors;
                    });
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
                    RaisePropertyChanged(nameof(IsActive));
                }
            }
        }

        private sealed class HookInstance : DisposableReactiveObject
        {
            /// <summary>
            /// globalIdx is shared by every HookInstance. Interlocked.Increment gives each one a
            /// unique id in creation order, even across threads.
            /// </summary>
            private static long globalIdx;
            private readonly int controlThreadId;
            private readonly long id = Interlocked.Increment(ref globalIdx);
            private readonly string name;
            private readonly IKeyboardMouseEvents source;

            public HookInstance(string name, IFactory<IKeyboardMouseEvents> factory)
            {
                Log.Info($"Creating new events source: {this}");
                this.name = name;
                // The disposal action is registered before the source exists, so disposing the
                // instance always goes through HandleDispose.
                Disposable.Create(HandleDispose).AddTo(Anchors);
                // This thread id is the only thread from which HandleDispose will dispose the
                // source.
                controlThreadId = Kernel32.GetCurrentThreadId();
                Log.Info($"Control event source: {this}, thread {controlThreadId}");
                source = CreateSource(name, factory);
            }

            public IKeyboardMouseEvents Source => source;

            private static IKeyboardMouseEvents CreateSource(string name, IFactory<IKeyboardMouseEvents> factory)
            {
                IKeyboardMouseEvents eventSource = default;
                Log.Info($"Creating {name} event source...");
                Log.Info($"Creating {name} event source using factory");
                eventSource = factory.Create();
                Log.Info($"New {name} event source: {eventSource}");
                return eventSource;
            }

            protected override void FormatToString(ToStringBuilder builder)
            {
                base.FormatToString(builder);
                builder.AppendParameter("ID", id);
                builder.AppendParameter("Name", name);
                builder.AppendParameter("ThreadType", Source);
                builder.Append(")");
            }

            private void HandleDispose()
            {
                Log.Info($"Disposing {this}...");
                var currentThreadId = Kernel32.GetCurrentThreadId();
                // Disposal from any other thread logs a warning and throws without disposing the
                // source, so the hook stays in place.
                if (currentThreadId == controlThreadId)
                {
                    Source.Dispose();
                    Log.Info($"Control hook disposed: {this}");
                    return;
                }
                Log.Warn($"Disposal is called from different thread (control: {controlThreadId} != current: {currentThreadId})");
                throw new InvalidOperationException($"Attempting to dispose {this} from invalid thread ({controlThreadId} != {currentThreadId})");
            }
        }
    }
}
