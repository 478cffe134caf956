/*
 * Exposes two observables, System and Application, each backed by a shared keyboard/mouse hook.
 * The hook is created only when the first subscriber arrives and disposed when the last one
 * leaves. SharedHookSource keeps a locked reference count and builds a HookEventsInstance from its
 * factory on demand. Every subscriber receives that same IKeyboardMouseEvents as a single OnNext,
 * and the sequence stays open until the subscription is disposed. Each SharedHookSource's IsActive
 * is bound to SystemHookIsActive or AppHookIsActive, and HookEventsInstance refuses to be released
 * on any thread but the one that built it.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;

using WindowsHook;

using PInvoke;

namespace TordaLor.Native;

internal sealed class HookEventSources : DisposableReactiveObject, IHookEventSource
{
    private static readonly IFluentLog Log = typeof(HookEventSources).PrepareLogger();
    /// <summary>
    /// Bindings are declared once per type in the static constructor and attached to each object in
    /// the constructor. The attachment is kept in Anchors so it ends with this object.
    /// </summary>
    private static readonly Binder<HookEventSources> Binder = new();
    
    
    private readonly HookEventSources.SharedHookSource systemHook;
    private readonly HookEventSources.SharedHookSource applicationHook;
    private bool systemHookIsActive;
    private bool applicationHookIsActive;

    static HookEventSources()
    {
        Binder.Bind(x => x.systemHook.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.applicationHook.IsActive).To(x => x.AppHookIsActive);
    }

    internal HookEventSources(IFactory<IKeyboardMouseEvents> systemHookFactory, IFactory<IKeyboardMouseEvents> applicationHookFactory, IScheduler scheduler)
    {
        // Neither factory is called here. Each lambda runs only when the first subscriber arrives
        // (refCount goes from 0 to 1), and again after every full release. Both sources are added
        // to Anchors so they are disposed with this object.
        systemHook = TordaLor.Scaffolding.ObjectExtensions.AddTo<HookEventSources.SharedHookSource, IDisposable>(new HookEventSources.SharedHookSource(() => new HookEventSources.HookEventsInstance(nameof (systemHook), systemHookFactory)), this.Anchors);
        applicationHook = TordaLor.Scaffolding.ObjectExtensions.AddTo<HookEventSources.SharedHookSource, IDisposable>(new HookEventSources.SharedHookSource(() => new HookEventSources.HookEventsInstance(nameof (applicationHook), applicationHookFactory)), this.Anchors);
        this.Anchors.Add(HookEventSources.Binder.Attach(this));
        // SubscribeOn runs both the subscription and its disposal on the scheduler. This matters
        // because Release throws unless it runs on the thread that created the hook.
        this.System = Observable.SubscribeOn<IKeyboardMouseEvents>(this.systemHook.Source, scheduler);
        this.Application = Observable.SubscribeOn<IKeyboardMouseEvents>(this.applicationHook.Source, scheduler);
    }

    public IObservable<IKeyboardMouseEvents> System { get; }

    public IObservable<IKeyboardMouseEvents> Application { get; }

    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        private set
        {
            // The equality check keeps repeated updates from the binder from raising duplicate
            // PropertyChanged notifications.
            if (systemHookIsActive == value)
                return;
            systemHookIsActive = value;
            RaisePropertyChanged(nameof (SystemHookIsActive));
        }
    }

    public bool AppHookIsActive
    {
        get => applicationHookIsActive;
        private set
        {
            if (applicationHookIsActive == value)
                return;
            applicationHookIsActive = value;
            RaisePropertyChanged(nameof (AppHookIsActive));
        }
    }

    /// <summary>
    /// Reference-counts one lazily created hook across all subscribers of Source. refCount,
    /// instance and IsActive are changed only while holding gate.
    /// </summary>
    private sealed class SharedHookSource : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(SharedHookSource).PrepareLogger();
        private readonly Func<HookEventSources.HookEventsInstance> factory;
        private readonly object gate;
        private HookEventSources.HookEventsInstance instance;
        private int refCount;
        private readonly IObservable<IKeyboardMouseEvents> source;
        private bool isActive;

        public SharedHookSource(Func<HookEventSources.HookEventsInstance> factory)
        {
            this.gate = new object();
            this.factory = factory;
            this.source = Observable.Create<IKeyboardMouseEvents>(observer =>
            {
                CompositeDisposable anchors = new CompositeDisposable();
                // The release action is registered in anchors before the count is incremented, so
                // disposing the returned anchors is what decrements refCount. Example with two
                // subscribers: counts go 0→1 (hook created), 1→2 (same hook reused), 2→1 (early
                // return, hook kept), 1→0 (hook disposed, instance cleared, IsActive false).
                Disposable.Create(() =>
                {
                    lock (this.gate)
                    {
                        HookEventSources.SharedHookSource.Log.Info(
                                $"[SubscriptionHook] Unsubscribing, RefCount: {this.refCount} => {this.refCount - 1}");
                        --this.refCount;
                        if (this.refCount > 0)
                        {
                            HookEventSources.SharedHookSource.Log.Info(
                                $"[SubscriptionHook] Unsubscribing from RefCount={this.refCount}, self={this.instance}");
                            return;
                        }

                        // Reaching zero with no cached instance means the count and the cache
                        // disagree, so it throws instead of continuing.
                        if (this.instance == null)
                        {
                            throw new InvalidOperationException(
                                "[SubscriptionHook] Inconsistent subscription state, hook is unsubscribed, while cached value is not initialized");
                        }

                        HookEventSources.SharedHookSource.Log.Info($"[SubscriptionHook] Releasing hook {this.instance}");
                        this.instance.Dispose();
                        // Clearing the cache makes the next subscriber build a fresh instance,
                        // with a new id, through the factory.
                        this.instance = null;
                        this.IsActive = false;
                    }
                }).AddTo(anchors);
                lock (this.gate)
                {
                    HookEventSources.SharedHookSource.Log.Info(
                        $"[SubscriptionHook] Subscribing, RefCount: {this.refCount} => {this.refCount + 1}");
                    ++this.refCount;

                    if (this.instance == null)
                    {
                        HookEventSources.SharedHookSource.Log.Info("[SubscriptionHook] Soft-subscribing to global events");
                        this.instance = this.factory();
                        HookEventSources.SharedHookSource.Log.Info($"[SubscriptionHook] Initialized {this.instance}");
                    }

                    // Guards against a factory that returns null, so observers never receive a
                    // null hook.
                    if (this.instance == null)
                    {
                        throw new InvalidOperationException(
                            "[SubscriptionHook] Internal error, failed to obtain subscription to global event hook");
                    }

                    // The value is emitted inside the lock and the sequence never completes.
                    // Subscribers keep the hook until they dispose their subscription.
                    observer.OnNext(this.instance.Source);
                    this.IsActive = true;
                }

                return anchors;
            });
        }

        public int RefCount => this.refCount;

        public IObservable<IKeyboardMouseEvents> Source => this.source;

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

    private sealed class HookEventsInstance : DisposableReactiveObject
    {
        /// <summary>
        /// Shared counter; Interlocked.Increment gives each instance a distinct id across threads,
        /// starting at 1.
        /// </summary>
        private static long globalIdx;
        private readonly int threadId;
        private readonly string sourceName;
        private readonly IKeyboardMouseEvents events;
        /// <summary>
        /// Field initializers run before the constructor body, so the id is already set when the
        /// first log line formats this object.
        /// </summary>
        private readonly long id = Interlocked.Increment(ref HookEventSources.HookEventsInstance.globalIdx);

        public HookEventsInstance(string source, IFactory<IKeyboardMouseEvents> factory)
        {
            HookEventSources.Log.Info($"[SUBSCRIBE] Constructing {this}");
            this.sourceName = source;
            this.events = HookEventsInstance.CreateEvents(source, factory);
            // Release is tied to this instance's Anchors, so the events are disposed and the
            // thread check is made when those anchors are disposed.
            Disposable.Create(Release).AddTo(this.Anchors);
            // The thread id is captured after the events are created, and Release compares the
            // current thread against it.
            this.threadId = PInvoke.Kernel32.GetCurrentThreadId();
            HookEventSources.Log.Info($"[SUBSCRIBE] Constructed {this} within thread {this.threadId}");
        }

        public IKeyboardMouseEvents Source => this.events;

        private static IKeyboardMouseEvents CreateEvents(
          string source,
          IFactory<IKeyboardMouseEvents> factory)
        {
            HookEventSources.Log.Info("[INITIALIZE] Initializing " + source + " hook");
            HookEventSources.Log.Info($"[INITIALIZE] Generic factory [{source}] ({nameof(factory)})");
            IKeyboardMouseEvents result = factory.Create();
            HookEventSources.Log.Info($"[INITIALIZE] Initialized [{source}] ({nameof(factory)}) {result}");
            return result;
        }

        /// <summary>
        /// Used whenever the instance is logged. It includes the hook, the sequential id and the
        /// source name passed in by SharedHookSource's factory lambda.
        /// </summary>
        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(nameof(HookEventsInstance));
            builder.AppendParameter<IKeyboardMouseEvents>(nameof(Source), this.Source);
            builder.AppendParameter<long>("__id", this.id);
            builder.AppendParameter<string>(nameof(sourceName), this.sourceName);
        }

        private void Release()
        {
            HookEventSources.Log.Info($"[DISPOSING] Disposing {this}");
            int currentThreadId = PInvoke.Kernel32.GetCurrentThreadId();
            // The mismatch is logged as a warning first, so it appears in the log even though the
            // throw that follows stops the release.
            if (currentThreadId != this.threadId)
                HookEventSources.Log.Warn($"[DISPOSING] Releasing in different thread, expected:{this.threadId}, actual:{currentThreadId}");
            if (currentThreadId != this.threadId) 
                throw new InvalidOperationException(
                    $"Cannot release {this} in different thread, initialized: {this.threadId}, actual:{currentThreadId}");
            // Reached only on the creating thread; disposes the IKeyboardMouseEvents obtained from
            // the factory.
            this.Source.Dispose();
            HookEventSources.Log.Info($"[DISPOSING] Disposed hook {this}");
        }
    }
}
