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

namespace TordaLor.Native;

internal sealed class KeyboardMouseHookService : DisposableReactiveObject, IKeyboardMouseHookService
{
    private static readonly Binder<KeyboardMouseHookService> Binder = new();
    private static readonly IFluentLog Log = typeof(KeyboardMouseHookService).PrepareLogger();
    private readonly HookSubscription applicationEventsSource;

    private readonly HookSubscription globalEventsSource;

    static KeyboardMouseHookService()
    {
        // These bindings keep SystemHookIsActive and AppHookIsActive in step with each shared
        // hook's IsActive; they take effect once Attach runs in the constructor.
        Binder.Bind(x => x.globalEventsSource.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.applicationEventsSource.IsActive).To(x => x.AppHookIsActive);
    }

    internal KeyboardMouseHookService(
        IFactory<IKeyboardMouseEvents> globalEventFactory,
        IFactory<IKeyboardMouseEvents> appEventFactory,
        IScheduler hookEventLoopScheduler)
    {
        globalEventsSource = new HookSubscription(() => new HookInstance("Global", globalEventFactory)).AddTo(Anchors);
        // SubscribeOn routes subscribe and dispose through the hook scheduler, so hook creation in
        // the subscribe callback and disposal in Release both happen on that scheduler's thread,
        // which HookInstance checks.
        System = globalEventsSource.Source.SubscribeOn(hookEventLoopScheduler);

        applicationEventsSource = new HookSubscription(() => new HookInstance("Application", appEventFactory)).AddTo(Anchors);
        Application = applicationEventsSource.Source.SubscribeOn(hookEventLoopScheduler);

        Binder.Attach(this).AddTo(Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System { get; }
    public IObservable<IKeyboardMouseEvents> Application { get; }

    public bool SystemHookIsActive { get; private set; }

    public bool AppHookIsActive { get; private set; }

    private sealed class HookSubscription : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(HookSubscription).PrepareLogger();
        private readonly object gate = new();
        private readonly Func<HookInstance> sourceFactory;

        private HookInstance sharedInstance;
        private int sharedInstanceReferenceCount;

        public HookSubscription(Func<HookInstance> sourceFactory)
        {
            this.sourceFactory = sourceFactory;
            // Each subscription bumps a shared count under the lock; the first subscriber creates
            // the hook and every later one receives that same instance's source. The stream stays
            // open after the one value.
            Source = Observable.Create<IKeyboardMouseEvents>(observer =>
            {
                var anchors = new CompositeDisposable();
                // The count is incremented only once the shared instance exists, so a factory that
                // throws or returns null leaves it unchanged.
                Disposable.Create(Release).AddTo(anchors);
                lock (gate)
                {
                    if (sharedInstance == null)
                    {
                        Log.Info("Sharedt instance is null, creating new source");
                        sharedInstance = sourceFactory();
                        Log.Info($"New source created: {sharedInstance}");
                    }

                    if (sharedInstance == null)
                        throw new InvalidOperationException("Can't create native hook event source");

                    Log.Info($"Increasing subscribers count: {sharedInstanceReferenceCount} -> {sharedInstanceReferenceCount + 1}");
                    sharedInstanceReferenceCount += 1;

                    observer.OnNext(sharedInstance.Source);
                    IsActive = true;
                }

                return anchors;
            });
        }

        /// <summary>
        /// Read without the lock, so the value is only a snapshot.
        /// </summary>
        public int RefCount => sharedInstanceReferenceCount;

        public IObservable<IKeyboardMouseEvents> Source { get; }

        public bool IsActive { get; private set; }

        /// <summary>
        /// Runs when a subscriber disposes. Only the drop to zero disposes the hook and clears it,
        /// so the next subscriber creates a fresh one; with three subscribers, the third disposal
        /// is the one that tears it down.
        /// </summary>
        private void Release()
        {
            lock (gate)
            {
                Log.Info($"Decreasing sharedInstanceReferenceCount: {sharedInstanceReferenceCount}->{sharedInstanceReferenceCount - 1}");
                sharedInstanceReferenceCount--;

                if (sharedInstanceReferenceCount > 0)
                {
                    Log.Info($"Shared instance of event loop still has {sharedInstanceReferenceCount} subscribers, skip disposing of it: {sharedInstance}");
                    return;
                }

                // Reaching zero with no instance means releases outnumbered subscriptions.
                if (sharedInstance == null)
                    throw new InvalidOperationException("Shared instance is null");

                Log.Info($"Disposing of the shared instance: {sharedInstance}");
                sharedInstance.Dispose();
                sharedInstance = null;
                IsActive = false;
            }
        }
    }

    private sealed class HookInstance : DisposableReactiveObject
    {
        private static long instanceCounter;

        private readonly int nativeThreadId;
        private readonly string nativeThreadLoopName;
        /// <summary>
        /// Interlocked gives each instance a distinct id even when hooks are created concurrently;
        /// used only in the log text.
        /// </summary>
        private readonly long uniqueId = Interlocked.Increment(ref instanceCounter);

        public HookInstance(string nativeThreadLoopName, IFactory<IKeyboardMouseEvents> sourceFactory)
        {
            Log.Info($"Creating new hook instance: {this}");

            this.nativeThreadLoopName = nativeThreadLoopName;
            Source = CreateHook(nativeThreadLoopName, sourceFactory);
            // The native thread id is captured right after the hook is created, so it records the
            // thread that owns the hook.
            nativeThreadId = PInvoke.Kernel32.GetCurrentThreadId();
            Log.Info($"Created new hook instance: {this}, native thread#{nativeThreadId}");

            Disposable
                .Create(
                    () =>
                    {
                        Log.Info($"Disposing of native hook: {this}");

                        // Disposing from any thread other than the creating one throws instead of
                        // tearing the hook down.
                        RequireThread();
                        ((IDisposable)Source).Dispose();

                        Log.Info($"Native hook disposed: {this}");
                    })
                .AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source { get; }

        private static IKeyboardMouseEvents CreateHook(string nativeThreadLoopName, IFactory<IKeyboardMouseEvents> sourceFactory)
        {
            Log.Info($"Creating native hook for thread {nativeThreadLoopName}");
            Log.Info($"Creating native hook for thread {nativeThreadLoopName} using {nameof(sourceFactory)}...");
            var hook = sourceFactory.Create();
            Log.Info($"Created native hook event loop for thread {nativeThreadLoopName} using {nameof(sourceFactory)}: {hook}");
            return hook;
        }

        protected override void FormatToString(ToStringBuilder template)
        {
            base.FormatToString(template);
            template.Append("NativeHook");
            template.AppendParameter("Id", uniqueId);
            template.AppendParameter("ThreadName", nativeThreadLoopName);
            template.AppendParameter("Source", Source);
        }

        private void RequireThread()
        {
            var currentThreadId = PInvoke.Kernel32.GetCurrentThreadId();
            if (currentThreadId != nativeThreadId)
            {
                Log.Warn($"Instance native thread id({nativeThreadId}) doesn't match with current native thread id({currentThreadId})");
                throw new InvalidOperationException($"Hook {this} is expected to be used only on dedicated thread #{nativeThreadId}, current thread #{currentThreadId}");
            }
        }
    }
}
