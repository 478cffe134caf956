using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using PropertyBinder;
using ReactiveUI;
using WindowsHook;

namespace TordaLor.Native;

/// <summary>
/// Shares one system-wide and one in-app keyboard/mouse hook among all subscribers, and reports
/// whether each hook is currently installed.
/// </summary>
internal sealed class KeyboardHookMonitor : DisposableReactiveObject, IHookEventSource
{
    private static readonly Binder<KeyboardHookMonitor> Binder = new Binder<KeyboardHookMonitor>();
    private static readonly IFluentLog Log = typeof(KeyboardHookMonitor).PrepareLogger();
    private readonly HookEventSource systemSource;
    private readonly HookEventSource appSource;
    private readonly IObservable<IKeyboardMouseEvents> system;
    private readonly IObservable<IKeyboardMouseEvents> application;
    private bool systemHookIsActive;
    private bool appHookIsActive;

    internal KeyboardHookMonitor(IFactory<IKeyboardMouseEvents> systemFactory, IFactory<IKeyboardMouseEvents> appFactory, IScheduler scheduler)
    {
        systemSource = new HookEventSource(() => new HookInstance("Global", systemFactory)).AddTo(Anchors);
        // SubscribeOn runs both subscribing and disposing on the scheduler, so the hook is created
        // and released on that scheduler's thread. HookInstance throws if release happens on any
        // other thread.
        system = systemSource.Source.SubscribeOn(scheduler);
        appSource = new HookEventSource(() => new HookInstance("App", appFactory)).AddTo(Anchors);
        application = appSource.Source.SubscribeOn(scheduler);
        Binder.Attach(this).AddTo(Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System => system;

    public IObservable<IKeyboardMouseEvents> Application => application;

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

    static KeyboardHookMonitor()
    {
        // Mirrors each source's IsActive into the public properties. A change notification fires
        // only when the value actually flips.
        Binder.Bind(x => x.systemSource.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.appSource.IsActive).To(x => x.AppHookIsActive);
    }

    /// <summary>
    /// Reference-counts subscribers to one lazily created hook. The first subscription creates the
    /// hook and the last release destroys it.
    /// </summary>
    private sealed class HookEventSource : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(HookEventSource).PrepareLogger();
        private readonly Func<HookInstance> hookFactory;
        private readonly object gate;
        private HookInstance hook;
        private int refCount;
        private readonly IObservable<IKeyboardMouseEvents> source;
        private bool isActive;

        public int RefCount => refCount;

        public IObservable<IKeyboardMouseEvents> Source => source;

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

        public HookEventSource(Func<HookInstance> hookFactory)
        {
            gate = new object();
            this.hookFactory = hookFactory;
            // Every subscriber runs Subscribe, so each one counts as a separate reference.
            source = Observable.Create<IKeyboardMouseEvents>(Subscribe);
        }

        internal IDisposable Subscribe(IObserver<IKeyboardMouseEvents> observer)
        {
            var compositeDisposable = new CompositeDisposable();
            // Registered before the count is incremented. Disposing the returned handle performs
            // exactly one decrement.
            Disposable.Create(ReleaseHook).AddTo(compositeDisposable);
            lock (gate)
            {
                Log.Info($"SUBSCRIBE - {refCount} -> {refCount + 1}");
                refCount++;
                if (hook == null)
                {
                    Log.Info("SUBSCRIBE - creating HOOK");
                    // Creation happens under the lock, so concurrent first subscribers cannot
                    // create two hooks.
                    hook = hookFactory();
                    Log.Info(string.Format("{0}", hook));
                }
                if (hook == null)
                {
                    throw new InvalidOperationException("HOOK = NULL");
                }
                // Delivers the shared event object once and never completes. The hook stays alive
                // until the subscriber disposes its subscription.
                observer.OnNext(hook.Source);
                IsActive = true;
            }
            return compositeDisposable;
        }

        internal void ReleaseHook()
        {
            lock (gate)
            {
                Log.Info(string.Format("UNSUBSCRIBE - {0} -> {1}", refCount, refCount - 1));
                // With two subscribers the count goes 2 -> 1 and the hook is kept. Only the
                // transition to 0 tears it down.
                var remaining = --refCount;
                if (remaining > 0)
                {
                    Log.Info($"UNSUBSCRIBE - still in use ({refCount}) - {hook}");
                    return;
                }
                if (hook == null)
                {
                    throw new InvalidOperationException("HOOK = NULL");
                }
                Log.Info($"UNSUBSCRIBE - DESTROYING HOOK {hook}");
                // Runs ReleaseSource, which throws if this is not the thread that created the
                // hook. In that case hook stays set and IsActive stays true.
                hook.Dispose();
                hook = null;
                IsActive = false;
            }
        }
    }

    /// <summary>
    /// Owns one created hook and remembers its creating thread, because the hook must be released
    /// on that same thread.
    /// </summary>
    private sealed class HookInstance : DisposableReactiveObject
    {
        private static long globalInstanceIdx;
        private readonly int ownerThreadId;
        private readonly string owner;
        private readonly IKeyboardMouseEvents source;
        /// <summary>
        /// Atomic increment gives every instance a distinct, increasing id across threads, for use
        /// in log output.
        /// </summary>
        private readonly long instanceId = Interlocked.Increment(ref globalInstanceIdx);

        public IKeyboardMouseEvents Source => source;

        public HookInstance(string name, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info($"[Hook] [CTOR] {this}");
            owner = name;
            // The native thread id is captured here and compared on release, so the constructor
            // must run on the thread that will later dispose the hook.
            ownerThreadId = Kernel32.GetCurrentThreadId();
            source = CreateHook(name, factory);
            Log.Info($"[Hook] [CTOR] {this} - owner thread {ownerThreadId}");
            // Ties releasing the hook to this instance's Dispose.
            Disposable.Create(ReleaseSource).AddTo(Anchors);
        }

        private static IKeyboardMouseEvents CreateHook(string name, IFactory<IKeyboardMouseEvents> factory)
        {
            Log.Info("[Hook] [" + name + "] Creating win hook...");
            Log.Info($"[Hook] [{name}] Setting hook new ({"null"})");
            var keyboardMouseEvents = factory.Create();
            Log.Info($"[Hook] [{name}] Setting hook to ({"null"}) - [{keyboardMouseEvents}]");
            return keyboardMouseEvents;
        }

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append("Thread=");
            builder.AppendParameter("InstanceId", instanceId);
            builder.AppendParameter("Owner", owner);
            builder.AppendParameter("HookInstance", Source);
        }

        private void ReleaseSource()
        {
            Log.Info($"[HOOK] [{this}] Disposing...");
            var currentThreadId = Kernel32.GetCurrentThreadId();
            // A hook may only be removed by the thread that installed it. Any other thread leaves
            // the hook in place and throws.
            if (currentThreadId == ownerThreadId)
            {
                Source.Dispose();
                Log.Info($"[HOOK] [{this}] Disposed");
                return;
            }
            Log.Warn($"HOOK DISPOSING FROM ANOTHER THREAD - {ownerThreadId} -> {currentThreadId}");
            throw new InvalidOperationException($"Failed to unhook {this}, owner thread {ownerThreadId} -> {currentThreadId}");
        }
    }
}
