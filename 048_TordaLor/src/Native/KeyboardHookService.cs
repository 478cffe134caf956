/*
 * Shares two lazily created keyboard and mouse event sources, one fed by the system factory and
 * one by the app factory, among any number of subscribers. Each is a RefCountedHookSource: the
 * first subscription builds a HookInstance through its factory, every subscriber receives that
 * same IKeyboardMouseEvents object, and disposing the last subscription disposes it. A static
 * Binder, attached in the constructor, copies each source's IsActive into SystemHookIsActive or
 * AppHookIsActive. A HookInstance remembers the thread that created it and releases its hook only
 * on that thread.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using ReactiveUI;
using WindowsHook;
using Unit = System.Reactive.Unit;

namespace TordaLor.Native;

internal sealed class KeyboardHookService : DisposableReactiveObject, IHookEventSource
{
    /// <summary>
    /// A single Binder serves every instance; its bindings take effect for an instance once Attach
    /// is called on it.
    /// </summary>
    private static readonly Binder<KeyboardHookService> Binder;
    private static readonly IFluentLog Log = typeof(KeyboardHookService).PrepareLogger();

    private readonly RefCountedHookSource appHook;
    private readonly RefCountedHookSource systemHook;
    private readonly IObservable<IKeyboardMouseEvents> systemEvents;
    private readonly IObservable<IKeyboardMouseEvents> appEvents;
    private bool systemHookIsActive;
    private bool appHookIsActive;

    static KeyboardHookService()
    {
        Binder = new Binder<KeyboardHookService>();
        Binder.Bind(x => x.systemHook.IsActive).To(x => x.SystemHookIsActive);
        Binder.Bind(x => x.appHook.IsActive).To(x => x.AppHookIsActive);
    }

    internal KeyboardHookService(IFactory<IKeyboardMouseEvents> systemEventsFactory, IFactory<IKeyboardMouseEvents> appEventsFactory, IScheduler eventsScheduler)
    {
        // The lambda runs only when the count rises from zero, so no hook exists before the first
        // subscription; AddTo(Anchors) ends the source when the service is disposed.
        systemHook = new RefCountedHookSource(() => new HookInstance("system", systemEventsFactory)).AddTo(Anchors);
        // SubscribeOn moves both subscribing and unsubscribing onto eventsScheduler, so hook
        // creation and release share a scheduler, which the thread check in HookInstance depends
        // on when that scheduler uses one thread.
        systemEvents = systemHook.Source.SubscribeOn(eventsScheduler);

        appHook = new RefCountedHookSource(() => new HookInstance("app", appEventsFactory)).AddTo(Anchors);
        appEvents = appHook.Source.SubscribeOn(eventsScheduler);
        // Attach runs after both sources are assigned because the bindings read systemHook and
        // appHook.
        Binder.Attach(this).AddTo(Anchors);
    }

    public IObservable<IKeyboardMouseEvents> System => systemEvents;
    
    public IObservable<IKeyboardMouseEvents> Application => appEvents;
    
    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        // Set only by the Binder; PropertyChanged is raised only when the value actually changes.
        private set
        {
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

    private sealed class RefCountedHookSource : DisposableReactiveObject
    {
        private static readonly IFluentLog Log = typeof(RefCountedHookSource).PrepareLogger();

        private readonly Func<HookInstance> factory;
        private readonly object gate = new();
        private HookInstance hook;
        private int refCount;
        private bool isActive;

        public RefCountedHookSource(Func<HookInstance> factory)
        {
            this.factory = factory;
            // Each subscription emits the shared hook once and never completes; disposing the
            // returned CompositeDisposable runs the release action below.
            Source = Observable.Create<IKeyboardMouseEvents>(observer =>
            {
                var anchors = new CompositeDisposable();
                // The release action is registered before the count is incremented and runs when
                // the subscriber disposes its subscription.
                Disposable.Create(() =>
                {
                    lock (gate)
                    {
                        Log.Info($"Removing subscription, refCount: {refCount} => {refCount - 1}");
                        // With two subscribers the count is 2; the first disposal lowers it to 1
                        // and keeps the hook, and the second lowers it to 0 and falls through to
                        // dispose.
                        if (--refCount > 0)
                        {
                            Log.Info($"Hook is still in use, refCount: {refCount}, keeping hook {hook}");
                            return;
                        }

                        // Reaching zero with no hook throws instead of continuing.
                        if (hook == null)
                        {
                            throw new InvalidOperationException("Hook is not initialized");
                        }

                        Log.Info($"No more subscribers left, disposing hook {hook}");
                        hook.Dispose();
                        hook = null;
                        // IsActive becomes false only after the hook is disposed and cleared, and
                        // the Binder passes this to the service.
                        IsActive = false;
                    }
                }).AddTo(anchors);

                // The gate serializes this increment and creation with the release above, so two
                // concurrent first subscribers create one hook, not two.
                lock (gate)
                {
                    Log.Info($"Adding subscription, refCount: {refCount} => {refCount + 1}");
                    refCount++;
                    if (hook == null)
                    {
                        Log.Info("Creating new hook");
                        hook = factory();
                        Log.Info($"Created hook: {hook}");
                    }

                    if (hook == null)
                    {
                        throw new InvalidOperationException("Hook must be initialized at this point");
                    }

                    // Every subscriber receives the same IKeyboardMouseEvents object while the
                    // hook lives.
                    observer.OnNext(hook.Source);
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
                RaisePropertyChanged();
            }
        }
    }

    private sealed class HookInstance : DisposableReactiveObject
    {
        private readonly IKeyboardMouseEvents windowsHook;

        /// <summary>
        /// Shared by all instances; Interlocked.Increment gives each instance a distinct id,
        /// starting at 1.
        /// </summary>
        private static long IdGenerator;
        private readonly int currentThreadId;
        private readonly string name;
        private readonly long id;

        public HookInstance(string name, IFactory<IKeyboardMouseEvents> keyboardMouseEventsFactory)
        {
            id = Interlocked.Increment(ref IdGenerator);
            Log.Info($"Preparing {this}");
            this.name = name;
            
            // The creating thread is recorded so ReleaseHook can compare it with the disposing
            // thread.
            currentThreadId = Kernel32.GetCurrentThreadId();
            windowsHook = Create(name, keyboardMouseEventsFactory);
            Log.Info($"Prepared {this}, bound to thread {currentThreadId}");
            // Disposing the instance runs ReleaseHook through Anchors.
            Disposable
                .Create(ReleaseHook)
                .AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source => windowsHook;

        private static IKeyboardMouseEvents Create(string name, IFactory<IKeyboardMouseEvents> keyboardMouseEventsFactory)
        {
            Log.Info($"Creating windows hook {name}");
            Log.Info($"Creating windows hook {name} (framework)");
            var keyboardMouseEvents = keyboardMouseEventsFactory.Create();
            Log.Info($"Created windows hook {name} (framework): {keyboardMouseEvents}");
            return keyboardMouseEvents;
        }

        /// <summary>
        /// Adds id, name and Source to the text that the Log lines print for this instance.
        /// </summary>
        protected override void FormatToString(ToStringBuilder toStringBuilder)
        {
            base.FormatToString(toStringBuilder);
            toStringBuilder.Append(", Thread ");
            toStringBuilder.AppendParameter("Id", id);
            toStringBuilder.AppendParameter("name", name);
            toStringBuilder.AppendParameter("Source", Source);
        }

        private void ReleaseHook()
        {
            Log.Info($"Disposing windows hook {this}");
            var threadId = Kernel32.GetCurrentThreadId();
            // On the creating thread the inner hook is disposed; on any other thread a warning is
            // logged and an exception is thrown before Dispose is called on the hook.
            if (threadId == currentThreadId)
            {
                var inner = Source;
                inner.Dispose();
                
                Log.Info($"Disposed windows hook {this}");
            }
            else
            {
                Log.Warn($"Disposing windows hook on thread {currentThreadId} instead of {threadId}");
                throw new InvalidOperationException($"DISPOSING {this} on thread {currentThreadId} instead of {threadId}");
            }
        }
    }
}
