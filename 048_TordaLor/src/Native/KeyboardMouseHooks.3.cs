/*
 * Exposes two observables of keyboard-mouse event sources: one is built from a system hook factory
 * and one from an application hook factory. Each is shared among its subscribers by counting
 * references. A subscription runs on the dispatcher scheduler and increments the count under a
 * lock. The first subscription creates the hook, and every subscriber receives that same hook's
 * events object. Disposing a subscription decrements the count, and the hook is disposed when the
 * count reaches zero. Each shared source reports whether a hook currently exists through IsActive,
 * which the static binder copies into SystemHookIsActive and AppHookIsActive.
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

namespace TordaLor.Native;

internal sealed class KeyboardMouseHooks : DisposableReactiveObject, IKeyboardMouseHooks
{
    private static readonly Binder<KeyboardMouseHooks> Binder = new();

    private static readonly IFluentLog Log = typeof(KeyboardMouseHooks).PrepareLogger();

    private readonly SharedHookSource systemHookSource;
    private readonly SharedHookSource appHookSource;
    private readonly IObservable<IKeyboardMouseEvents> systemEvents;
    private readonly IObservable<IKeyboardMouseEvents> appEvents;
    private bool systemHookIsActive;
    private bool appHookIsActive;

    static KeyboardMouseHooks()
    {
        // Bindings are declared once for the type; Binder.Attach in the constructor applies them
        // to each instance, so a change of either shared source's IsActive updates this object's
        // matching property.
        Binder.Bind(x => x.systemHookSource.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.appHookSource.IsActive).To(x => x.AppHookIsActive);
    }

    internal KeyboardMouseHooks(
        IFactory<IKeyboardMouseEvents> systemHookFactory,
        IFactory<IKeyboardMouseEvents> applicationHookFactory,
        IScheduler dispatcherScheduler)
    {
        // The lambda defers hook creation until the first subscription; AddTo(Anchors) ties the
        // shared source's lifetime to this object.
        systemHookSource = new SharedHookSource(() => new HookEventSource("System", systemHookFactory)).AddTo(Anchors);
        // SubscribeOn runs both subscription and its disposal on the dispatcher scheduler, so a
        // hook is created and released on that scheduler, which matters for HookEventSource's
        // thread check.
        systemEvents = systemHookSource.Source.SubscribeOn(dispatcherScheduler);
            
        appHookSource = new SharedHookSource(() => new HookEventSource("App", applicationHookFactory)).AddTo(Anchors);
        appEvents = appHookSource.Source.SubscribeOn(dispatcherScheduler);

        // Attach comes after both shared sources are assigned, because the bindings read them.
        Binder.Attach(this).AddTo(Anchors);
    }
        
    public IObservable<IKeyboardMouseEvents> System => systemEvents;

    public IObservable<IKeyboardMouseEvents> Application => appEvents;
        
    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        private set
        {
            // Returning on an unchanged value keeps PropertyChanged from firing when the binder
            // pushes the same state again.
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
        private static readonly IFluentLog Log = typeof(SharedHookSource).PrepareLogger();

        private readonly Func<HookEventSource> hookFactory;
        private readonly object gate = new object();
        private readonly IObservable<IKeyboardMouseEvents> source;

        private HookEventSource hook;
        /// <summary>
        /// Count of live subscriptions, read and written only under gate; a hook is created when a
        /// subscription finds none and disposed when the count falls to zero.
        /// </summary>
        private int refCount;
        private bool isActive;

        public SharedHookSource(Func<HookEventSource> systemHookFactory)
        {
            hookFactory = systemHookFactory;
            // Observable.Create calls Subscribe for each subscriber, which is how all subscribers
            // share one hook.
            source = Observable.Create<IKeyboardMouseEvents>(Subscribe);
        }
            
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
                RaisePropertyChanged();
            }
        }

        private IDisposable Subscribe(IObserver<IKeyboardMouseEvents> observer)
        {
            var anchors = new CompositeDisposable();
            // Disposing the returned composite runs ReleaseReference, undoing this subscription's
            // increment.
            Disposable.Create(ReleaseReference).AddTo(anchors);

            lock (gate)
            {
                Log.Info($"Incrementing RefCount, value: {refCount} => {refCount + 1}");
                refCount++;
                // Example: the first subscriber moves the count from 0 to 1 and creates the hook;
                // a second moves it from 1 to 2 and reuses the same hook.
                if (hook == null)
                {
                    Log.Info("Creating system hook...");
                    hook = hookFactory();
                    Log.Info($"Created system hook: {hook}");
                }
                    
                if (hook == null)
                {
                    throw new InvalidOperationException($"System hook must be already set at this moment");
                }
                // The observer gets the hook's events object once and no completion, so the
                // subscription stays open until it is disposed.
                observer.OnNext(hook.Source);

                IsActive = true;
            }

            return anchors;
        }

        private void ReleaseReference()
        {
            lock (gate)
            {
                Log.Info($"Decrementing RefCount, value: {refCount} => {refCount - 1}");
                var newRefCount = refCount - 1;
                refCount = newRefCount;
                // Example: with two subscribers, the first release leaves 1 and keeps the hook;
                // the second leaves 0 and falls through to disposal.
                if (newRefCount > 0)
                {
                    Log.Info($"Decremented RefCount, current value: {refCount}, keeping current instance: {hook}");
                    return;
                }

                // Reaching zero with no hook means a release without a matching live hook; the
                // count has already been decremented when this throws.
                if (hook == null)
                {
                    throw new InvalidOperationException($"Already disposed (number of references is {refCount})");
                }

                Log.Info($"Disposing system hook {hook}...");
                // Disposing the HookEventSource triggers its HandleDisposal, which releases the
                // factory-created events.
                hook.Dispose();
                hook = null;

                // Clearing IsActive lets the outer class's bound property report that no hook
                // exists.
                IsActive = false;
            }
        }
    }
        
    private sealed class HookEventSource : DisposableReactiveObject
    {
        private static long globalIdx;
        private readonly int creatorThreadId;
        private readonly string debugInfo;
        private readonly IKeyboardMouseEvents source;
        /// <summary>
        /// Interlocked makes ids distinct even when instances are created on different threads; the
        /// first instance gets 1.
        /// </summary>
        private readonly long uniqueId = Interlocked.Increment(ref globalIdx);

        public HookEventSource(string debugInfo, IFactory<IKeyboardMouseEvents> systemHookFactory)
        {
            Log.Info($"Creating hook source {this}...");
            this.debugInfo = debugInfo;
            // The native id of the creating thread, which HandleDisposal compares against at
            // disposal.
            creatorThreadId = Kernel32.GetCurrentThreadId();
            source = CreateEvents();
            Log.Info($"Created {this} on thread {creatorThreadId}");
            // HandleDisposal runs when this object's Anchors are disposed.
            Disposable
                .Create(HandleDisposal)
                .AddTo(Anchors);
                
            IKeyboardMouseEvents CreateEvents()
            {
                Log.Info("[" + debugInfo + "] Preparing keyboard-mouse events...");
                Log.Info($"[{debugInfo}] Creating keyboard-mouse events using factory...");
                var result = systemHookFactory.Create();
                Log.Info($"[{debugInfo}] Created keyboard-mouse events {result}");
                return result;
            }
        }
            
        public IKeyboardMouseEvents Source => source;

        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append("}");
            builder.AppendParameter("UniqueId", uniqueId);
            builder.AppendParameter("debugInfo", debugInfo);
            builder.AppendParameter("FactorySource", Source);
        }
            
        private void HandleDisposal()
        {
            Log.Info($"Disposing {this}...");

            var currentThreadId = Kernel32.GetCurrentThreadId();
            // On a thread mismatch this logs and throws before Source.Dispose, so the events
            // object is not released.
            if (currentThreadId != creatorThreadId)
            {
                Log.Warn($"Hook source was created on thread {creatorThreadId} and now is disposed on thread {currentThreadId}");
                throw new InvalidOperationException($"You must dispose this instance {this} from the same thread where it was created, but it was created on thread {creatorThreadId} and now is disposed on thread {currentThreadId}");
            }
            Source.Dispose();

            Log.Info($"Disposed {this}");
        }
    }
}
