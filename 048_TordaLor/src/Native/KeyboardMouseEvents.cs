/*
 * Exposes a global and an application-level stream of keyboard/mouse hook sources. Each stream
 * shares one hook, which is created when the first subscriber arrives and disposed when the last
 * subscription is disposed. Each subscriber gets the current hook's IKeyboardMouseEvents once
 * through OnNext, and the stream never completes. Subscribing and unsubscribing both run on the
 * injected scheduler. The static Binder mirrors each source's IsActive into SystemHookIsActive or
 * AppHookIsActive, and both raise change notifications.
 */
#nullable enable
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reflection;
using System.Threading;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using PropertyBinder;
using PInvoke;
using WindowsHook;
using User32 = PInvoke.User32;

namespace TordaLor.Native
{
    internal sealed class KeyboardMouseEvents : DisposableReactiveObject, IHookEventSource
    {
        private static readonly Binder<KeyboardMouseEvents> Binder = new Binder<KeyboardMouseEvents>();
        private static readonly IFluentLog Log = typeof(KeyboardMouseEvents).PrepareLogger();

        private readonly RefCountedHookSource system;
        private readonly RefCountedHookSource app;
        private bool systemHookIsActive;
        private bool appHookIsActive;

        static KeyboardMouseEvents()
        {
            // Binds the nested IsActive of each ref-counted source to the outer property; the
            // binding takes effect only once Attach runs in the constructor.
            Binder.Bind(x => x.system.IsActive).To(x => x.SystemHookIsActive);
            Binder.Bind(x => x.app.IsActive).To(x => x.AppHookIsActive);
        }

        internal KeyboardMouseEvents(
            IFactory<IKeyboardMouseEvents> systemFactory,
            IFactory<IKeyboardMouseEvents> applicationFactory,
            IScheduler subscribeScheduler)
        {
            // The lambda is deferred, and a new HookSession is built each time the reference count
            // rises from zero.
            system = new RefCountedHookSource(() => new HookSession("global", systemFactory))
                .AddTo(Anchors);
            app = new RefCountedHookSource(() => new HookSession("app", applicationFactory)).AddTo(Anchors);
            // SubscribeOn schedules both the subscription and its disposal on subscribeScheduler,
            // so a HookSession is created and disposed there. The thread check in
            // HookSession.Dispose then needs that scheduler to run both on the same thread.
            System = system.Source.SubscribeOn(subscribeScheduler);
            Application = app.Source.SubscribeOn(subscribeScheduler);
            // Attach comes last because the bindings read the system and app fields, which must
            // already be assigned.
            Binder.Attach(this).AddTo(Anchors);
        }

        public IObservable<IKeyboardMouseEvents> System { get; }


        public IObservable<IKeyboardMouseEvents> Application { get; }

        public bool SystemHookIsActive
        {
            get => systemHookIsActive;
            private set => RaiseAndSetIfChanged(ref systemHookIsActive, value);
        }

        public bool AppHookIsActive
        {
            get => appHookIsActive;
            private set => RaiseAndSetIfChanged(ref appHookIsActive, value);
        }

        private sealed class RefCountedHookSource : DisposableReactiveObject
        {
            private static readonly IFluentLog Log = typeof(RefCountedHookSource).PrepareLogger();

            private readonly Func<HookSession> factory;
            /// <summary>
            /// Guards count, token and IsActive so that concurrent subscribes and disposals update
            /// them together.
            /// </summary>
            private readonly object gate = new object();

            private HookSession? token;
            private bool isActive;
            private int count;
            private readonly IObservable<IKeyboardMouseEvents> source;

            public RefCountedHookSource(Func<HookSession> factory)
            {
                this.factory = factory;

                // With two subscribers, count reaches 2 and both receive the same hook. Disposing
                // the first drops count to 1 and keeps the hook. Disposing the second drops it to
                // 0, disposes the token and sets IsActive to false.
                source = Observable.Create<IKeyboardMouseEvents>(observer =>
                {
                    // Disposable.Create runs its action only once, so disposing the same
                    // subscription twice does not decrement count twice.
                    var result = Disposable.Create(() =>
                    {
                        lock (gate)
                        {
                            Log.Info($"Underlying count: {count}, new: {count - 1}");
                            if (--count > 0)
                            {
                                Log.Info($"Hook is still in use, count: {count}, hook: {token}");
                                return;
                            }

                            if (token == null)
                            {
                                // Reached only if count falls to zero while no session exists.
                                throw new InvalidOperationException("Hook not initialized");
                            }

                            Log.Info($"Disposing Win32 hook: {token}");

                            token.Dispose();
                            token = null;

                            IsActive = false;
                        }
                    });

                    lock (gate)
                    {
                        Log.Info($"Underlying count: {count}, new: {count + 1}");
                        count++;

                        // A session is built only when none exists, so every later subscriber
                        // shares the first session's hook.
                        if (this.token == null)
                        {
                            Log.Info($"Creating new Win32 hook");
                            this.token = factory();
                            Log.Info($"Hook has been created: {this.token}");
                        }

                        if (this.token == null)
                        {
                            throw new InvalidOperationException("Internal logic exception");
                        }

                        // The observer's OnNext runs while gate is still held, so observer code
                        // executes inside the lock.
                        observer.OnNext(this.token.Source);
                        IsActive = true;
                    }

                    return result;
                });
            }

            public int RefCount => count;

            public IObservable<IKeyboardMouseEvents> Source => source;

            public bool IsActive
            {
                get => isActive;
                private set => RaiseAndSetIfChanged(ref isActive, value);
            }
        }

        private sealed class HookSession : DisposableReactiveObject
        {
            private static long idSeed;
            /// <summary>
            /// Interlocked gives each session a distinct id even when sessions are built on
            /// different threads; the id appears in ToString for the log lines.
            /// </summary>
            private readonly long id = Interlocked.Increment(ref idSeed);
            private readonly int threadId;
            private readonly string source;

            public HookSession(string source, IFactory<IKeyboardMouseEvents> factory)
            {
                Log.Info($"Token.{this}: Constructing ValueToken");

                this.source = source;
                // Records the creating thread so that Dispose can compare it against the disposing
                // thread.
                threadId = Kernel32.GetCurrentThreadId();
                Source = EnsureHook(source, factory);

                Log.Info($"Token.{this}:ThreadId = {threadId}");

                // Adds the private Dispose to Anchors, so disposing the session runs the thread
                // check and then disposes Source.
                Disposable.Create(Dispose).AddTo(Anchors);
            }

            public IKeyboardMouseEvents Source { get; }

            private static IKeyboardMouseEvents EnsureHook(string source, IFactory<IKeyboardMouseEvents> factory)
            {
                Log.Info($"HookSource '{source}'");
                var result = default(IKeyboardMouseEvents);
                Log.Info($"Hook source '{source}': Creating via {nameof(factory)}");
                result = factory.Create();
                Log.Info($"Hook source '{source}': Created via {nameof(factory)}: {result}");
                return result;
            }

            /// <summary>
            /// The text includes the id, the "global" or "app" label and the hook, and it is what
            /// the log messages print as {this} or {token}.
            /// </summary>
            protected override void FormatToString(ToStringBuilder builder)
            {
                base.FormatToString(builder);
                builder.Append(" ");
                builder.AppendParameter("id", id);
                builder.AppendParameter(nameof(source), source);
                builder.AppendParameter(nameof(Source), Source);
            }

            private void Dispose()
            {
                Log.Info($"Token.{this}: Disposing");
                var currentThreadId = Kernel32.GetCurrentThreadId();
                // On a mismatch the exception is thrown before Source.Dispose, so the underlying
                // hook is left undisposed.
                if (currentThreadId != threadId)
                {
                    Log.Warn($"Created Thread: {threadId}, Current Thread is different from Created one: {currentThreadId}");
                    throw new InvalidOperationException($"Unsupported operation - hook {this} should be disposed from the same thread where it was created. Created at '{threadId}', disposed at '{currentThreadId}'");
                }

                Source.Dispose();
                Log.Info($"Token.{this}: Disposed");
            }
        }
    }
}
