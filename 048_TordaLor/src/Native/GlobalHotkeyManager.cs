/*
 * Exposes a system-wide and an application-level keyboard/mouse hook as observables that build the
 * underlying hook on first subscription and dispose it when the last subscription ends. Each
 * factory is wrapped in a WrappedHookSource, which counts subscribers under a lock and lazily
 * creates a SafeHook. The SafeHook remembers the thread that created it and throws if disposed
 * from another thread. Each wrapper's IsActive is bound to SystemHookIsActive or AppHookIsActive,
 * so observers can tell whether a hook instance currently exists.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using ReactiveUI;
using WindowsHook;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;

namespace TordaLor.Native
{
    internal sealed class GlobalHotkeyManager : DisposableReactiveObject, IHookEventSource
    {
        private static readonly Binder<GlobalHotkeyManager> Binder = new();

        private static readonly IFluentLog Log = typeof(GlobalHotkeyManager).PrepareLogger();

        private readonly WrappedHookSource systemHook;
        private readonly WrappedHookSource appHook;
        private readonly IObservable<IKeyboardMouseEvents> system;
        private readonly IObservable<IKeyboardMouseEvents> application;
        private bool systemHookIsActive;
        private bool appHookIsActive;

        static GlobalHotkeyManager()
        {
            // Bindings are declared once per type here; each instance joins them through
            // Binder.Attach in the constructor.
            Binder.Bind(x => x.systemHook.IsActive).To(x => x.SystemHookIsActive);
            Binder.Bind(x => x.appHook.IsActive).To(x => x.AppHookIsActive);
        }

        internal GlobalHotkeyManager(
            IFactory<IKeyboardMouseEvents> sysHookFactory,
            IFactory<IKeyboardMouseEvents> appHookFactory,
            IScheduler uiScheduler)
        {
            // Only the factory lambdas are stored here, so no hook exists until someone
            // subscribes; adding the wrappers to Anchors disposes them with the manager.
            systemHook = new WrappedHookSource(() => new SafeHook("SystemHook", sysHookFactory)).AddTo(Anchors);
            appHook = new WrappedHookSource(() => new SafeHook("AppHook", appHookFactory)).AddTo(Anchors);
            // SubscribeOn schedules both subscribe and unsubscribe on uiScheduler, so a SafeHook
            // is created and disposed on the same thread, which keeps SafeHook's thread check from
            // throwing.
            system = systemHook.Source.SubscribeOn(uiScheduler);
            application = appHook.Source.SubscribeOn(uiScheduler);
            
            // Attached after both wrappers are assigned, so the bound expressions have objects to
            // observe; the returned disposable detaches the binding when Anchors is disposed.
            Binder.Attach(this).AddTo(Anchors);
        }

        public IObservable<IKeyboardMouseEvents> System => system;

        public IObservable<IKeyboardMouseEvents> Application => application;

        public bool SystemHookIsActive
        {
            get => systemHookIsActive;
            private set
            {
                // Equal values return early, so PropertyChanged fires only on real transitions.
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
        
        /// <summary>
        /// Shares one hook among all subscribers of Source. Each subscriber receives the same
        /// events object through a single OnNext, and the sequence never completes.
        /// </summary>
        private sealed class WrappedHookSource : DisposableReactiveObject
        {
            private static readonly IFluentLog Log = typeof(WrappedHookSource).PrepareLogger();
            
            private readonly Func<SafeHook> factory;
            private readonly object gate = new();

            private SafeHook hook;
            private int refCount;
            private readonly IObservable<IKeyboardMouseEvents> source;
            private bool isActive;

            public WrappedHookSource(Func<SafeHook> factory)
            {
                this.factory = factory;
                source = Observable.Create<IKeyboardMouseEvents>(observer =>
                {
                    var anchors = new CompositeDisposable();
                    // The release action becomes the subscription's disposable, so disposing a
                    // subscription decrements the count exactly once.
                    Disposable.Create(() => Release()).AddTo(anchors);
                    lock (gate)
                    {
                        Log.Info($"Incrementing ref count: {refCount} -> {refCount + 1}");
                        // Example: the first subscriber moves the count from 0 to 1 and creates
                        // the hook; a second moves it from 1 to 2 and reuses that hook.
                        refCount++;

                        if (hook == null)
                        {
                            Log.Info("Hook is NULL, creating new instance");
                            hook = this.factory();
                            Log.Info($"New hook instance: {hook}");
                        }

                        if (hook == null)
                        {
                            throw new InvalidOperationException("HookInstance is NULL");
                        }
                        // Subscribers get the raw events object rather than the SafeHook, so they
                        // can attach handlers but cannot dispose it.
                        observer.OnNext(hook.Source);
                        // Set on every subscription, but the setter raises a change only when
                        // going from false to true.
                        IsActive = true;
                    }
                    return anchors;

                    void Release()
                    {
                        lock (gate)
                        {
                            Log.Info($"Decrementing ref count: {refCount} -> {refCount - 1}");
                            // Example: going from 2 to 1 returns early and keeps the hook; going
                            // from 1 to 0 disposes it and clears the field, so the next
                            // subscription builds a fresh one.
                            refCount--;
                            
                            if (refCount > 0)
                            {
                                Log.Info($"Hook is still in use, ref count: {refCount}, hook: {hook}");
                                return;
                            }
                            if (hook == null)
                            {
                                throw new InvalidOperationException("Hook is NULL");
                            }
                            Log.Info($"Disposing hook instance {hook}");
                            hook.Dispose();
                            hook = null;
                            // Turns false only after the count reaches zero and the hook is gone.
                            IsActive = false;
                        }
                    }
                });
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
        }
        
        private sealed class SafeHook : DisposableReactiveObject
        {
            /// <summary>
            /// Shared by every SafeHook in the process.
            /// </summary>
            private static long IdSeed;

            /// <summary>
            /// Interlocked makes each value unique across threads: the first SafeHook gets 1, the
            /// second 2.
            /// </summary>
            private readonly long refCount = Interlocked.Increment(ref IdSeed);
            private readonly int threadId;
            private readonly string hookName;
            private readonly IKeyboardMouseEvents hook;

            public SafeHook(string hookName, IFactory<IKeyboardMouseEvents> factory)
            {
                // Runs before any field is assigned, so hookName and Source appear unset in this
                // message.
                Log.Info($"Safe Hook inst {this}");
                this.hookName = hookName;
                // Recorded so that Dispose can compare it with the thread that disposes the hook.
                threadId = Kernel32.GetCurrentThreadId();
                hook = CreateWrappedHook(hookName, factory);
                Log.Info($"Successfully created safe hook {this}, thread: {threadId}");
                // Registers the thread-checked private Dispose in Anchors, tying it to this
                // object's disposal.
                Disposable.Create(Dispose).AddTo(Anchors);
            }

            public IKeyboardMouseEvents Source => hook;
            
            /// <summary>
            /// Any exception from factory.Create propagates out of the constructor and, through it,
            /// out of the subscription in WrappedHookSource.
            /// </summary>
            private static IKeyboardMouseEvents CreateWrappedHook(string hookName, IFactory<IKeyboardMouseEvents> factory)
            {
                Log.Info($"Requesting new instance of {hookName}");
                IKeyboardMouseEvents value;
                Log.Info($"Requesting new instance of {hookName} using {nameof(factory)}");
                value = factory.Create();
                Log.Info($"Requesting new instance of {hookName} using {nameof(factory)} completed: {value}");
                return value;
            }

            /// <summary>
            /// Supplies the text used whenever this object is interpolated into log messages.
            /// </summary>
            protected override void FormatToString(ToStringBuilder builder)
            {
                base.FormatToString(builder);
                builder.Append("");
                builder.AppendParameter("RefCount", refCount);
                builder.AppendParameter("HookName", hookName);
                builder.AppendParameter("Source", Source);
            }

            private void Dispose()
            {
                Log.Info($"Disposing safe hook {this}");
                var currentThread = Kernel32.GetCurrentThreadId();
                // On a mismatch, the method throws before Source.Dispose runs, so the underlying
                // hook is left undisposed.
                if (currentThread != threadId)
                {
                    Log.Warn($"Invalid thread, expected: {threadId}, actual: {currentThread}");
                    var errorMsg = $"Invalid thread, description: {this}, expected: {threadId}, actual: {currentThread}";
                    throw new InvalidOperationException(errorMsg);   
                }
                Source.Dispose();
                Log.Info($"Successfully disposed safe hook {this}");
            }
        }
    }
}
