/*
 * Shares operating-system keyboard and mouse hooks among any number of reactive subscribers,
 * creating each hook on the first subscription and destroying it when the last one ends. Two
 * independent reference-counted sources are kept, one built from the system events factory and one
 * from the application events factory. Each source emits the current hook's event object once per
 * subscription, and its activity flag is mirrored into change-notifying properties. Subscription
 * and unsubscription both run on the supplied UI scheduler, so a hook is created and disposed on
 * the same thread, which its disposal requires.
 */
using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows.Forms;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using WindowsHook;

namespace TordaLor.Native;

/// <summary>
/// Exposes the two hook streams and reports whether each underlying hook currently exists.
/// </summary>
internal sealed class KeyboardMouseHook : DisposableReactiveObject, IKeyboardMouseHook
{
    private static readonly IFluentLog Log = typeof(KeyboardMouseHook).PrepareLogger();
        
    private static readonly Binder<KeyboardMouseHook> Binder = new();
        
    private readonly RefCountedHookSource syshook;
    private readonly RefCountedHookSource apphook;

    private bool systemHookIsActive;
    private bool appHookIsActive;

    /// <summary>
    /// Bindings copy each source's IsActive into the matching public property whenever it changes,
    /// for every attached instance.
    /// </summary>
    static KeyboardMouseHook()
    {
        Binder.Bind(x => x.syshook.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.apphook.IsActive).To(x => x.AppHookIsActive);
    }

    internal KeyboardMouseHook(
        IFactory<IKeyboardMouseEvents> systemEventsFactory,
        IFactory<IKeyboardMouseEvents> applicationEventsFactory,
        IScheduler uiScheduler)
    {
        syshook = new RefCountedHookSource(() => new HookInstance(@"syshook", systemEventsFactory)).AddTo(Anchors);
        apphook = new RefCountedHookSource(() => new HookInstance(@"apphook", applicationEventsFactory)).AddTo(Anchors);
        // SubscribeOn moves both the subscribe call and the disposal of the subscription onto the
        // UI scheduler, so the hook is built and torn down on the UI thread.
        System = syshook.Source.SubscribeOn(uiScheduler);
        Application = apphook.Source.SubscribeOn(uiScheduler);

        // Attaching starts the bindings declared in the static constructor; the binding is
        // released with Anchors.
        Binder.Attach(this).AddTo(Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System { get; }
    
    public IObservable<IKeyboardMouseEvents> Application { get; }

    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        private set
        {
            // Repeated assignments of the same value raise no change notification.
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
    /// Wraps one hook factory in an observable that counts live subscriptions and keeps at most one
    /// hook alive for all of them.
    /// </summary>
    private sealed class RefCountedHookSource : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(RefCountedHookSource).PrepareLogger();

        private readonly Func<HookInstance> hookFactory;
        /// <summary>
        /// Guards refCount, hook and IsActive, since subscribe and unsubscribe may run
        /// concurrently.
        /// </summary>
        private readonly object gate = new();

        private HookInstance hook;

        private int refCount;

        private bool isActive;

        public RefCountedHookSource(Func<HookInstance> hookFactory)
        {
            this.hookFactory = hookFactory;
            // Each subscription gets exactly one OnNext with the shared event object and never
            // completes; it stays counted until its disposable is disposed.
            Source = Observable.Create<IKeyboardMouseEvents>(
                observer =>
                {
                    var disposable = new CompositeDisposable();
                    // Unsubscribe runs when the returned disposable is disposed, undoing this
                    // subscription's increment.
                    Disposable.Create(Unsubscribe).AddTo(disposable);

                    lock (gate)
                    {
                        refCount++;

                        Log.Info($"Subscribed, incrementing refCount: {refCount - 1} => {refCount}");

                        // Only the first subscriber after a zero count creates a hook; e.g. counts
                        // 0 => 1 create it, 1 => 2 reuse it.
                        if (hook == null)
                        {
                            Log.Info("Global hook is inactive, activating");
                            hook = this.hookFactory();
                            Log.Info($"Using global hook: {hook}");
                        }

                        if (hook == null)
                        {
                            throw new InvalidOperationException("Can't get IKeyMouseHook instance");
                        }
                        
                        // Emitting inside the lock keeps the hook from being disposed by a
                        // concurrent unsubscribe before the observer receives it.
                        observer.OnNext(hook.Source);
                        
                        IsActive = true;
                    }

                    return disposable;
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

        /// <summary>
        /// Decrements the count; for example 2 =&gt; 1 keeps the hook, while 1 =&gt; 0 disposes it
        /// and clears IsActive so the next subscriber creates a fresh hook.
        /// </summary>
        private void Unsubscribe()
        {
            lock (gate)
            {
                refCount--;

                Log.Info($"Unsubscribed, decrementing refCount: {refCount + 1} => {refCount}");

                switch (refCount)
                {
                    case > 0:
                        Log.Info($"RefCount is still above zero: {refCount}, keeping global hook: {hook}");
                        break;
                    // Reaching zero with no hook means an unsubscribe happened without a matching
                    // live hook, which is treated as an error.
                    case <= 0 when hook == null:
                        throw new InvalidOperationException("RefCount is zero, but hook is null");
                    case <= 0 when hook != null:
                        Log.Info($"RefCount is zero, destroying global hook: {hook}");
                        hook.Dispose();
                        hook = null;
                        IsActive = false;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Holds one created event source together with the thread that created it, and refuses
    /// disposal from any other thread.
    /// </summary>
    private sealed class HookInstance : DisposableReactiveObject
    {
        private static long InstanceCounter;

        /// <summary>
        /// Each instance takes the next number from the shared counter, starting at 1, so log lines
        /// can tell hooks apart.
        /// </summary>
        private readonly long instance = Interlocked.Increment(ref InstanceCounter);

        private readonly int ownerThreadId;
            
        private readonly string tag;

        private readonly IKeyboardMouseEvents inner;

        public HookInstance(string tag, IFactory<IKeyboardMouseEvents> hookFactory)
        {
            Log.Info($"New instance {this}");
                
            this.tag = tag;
            // Recorded so disposal can verify it runs on the creating thread.
            ownerThreadId = Kernel32.GetCurrentThreadId();
            inner = CreateInstance(tag, hookFactory);
            Log.Info($"Instance {this} is bound to owner thread {ownerThreadId}");
            
            // Registers the thread-checked disposal so it runs when this instance's anchors are
            // disposed.
            Disposable.Create(Dispose).AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source => inner;

        private static IKeyboardMouseEvents CreateInstance(string tag, IFactory<IKeyboardMouseEvents> hookFactory)
        {
            Log.Info($@"Creating {tag} keyboard/mouse hook");
            Log.Info($@"Invoking factory of {tag} keyboard/mouse hook");
            var instance = hookFactory.Create();
            Log.Info($@"Created {tag} keyboard/mouse hook, instance: {instance}");
            return instance;
        }
        
        private void Dispose()
        {
            Log.Info($"Disposing {this}");
            var currentThreadId = Kernel32.GetCurrentThreadId();
            // A mismatch throws before the inner source is disposed, leaving it untouched.
            if (currentThreadId != ownerThreadId)
            {
                Log.Warn($"Owner thread {ownerThreadId} doesn't match current thread: {currentThreadId}");
                throw new InvalidOperationException($"Failed to dispose {this}, owner thread {ownerThreadId} doesn't match current thread: {currentThreadId}");
            }
            
            Source.Dispose();
            Log.Info($"Disposed {this}");
        }

        /// <summary>
        /// Adds the instance number, tag and inner source to the text used in the log messages
        /// above.
        /// </summary>
        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append(")");
            builder.AppendParameter("instance", instance);
            builder.AppendParameter("tag", tag);
            builder.AppendParameter("Source", Source);
        }
    }
}
