/*
 * Provides two keyboard and mouse event streams, one from system-wide hooks and one from
 * application hooks. Each stream is backed by a SharedHook that counts its subscribers and shares
 * a single HookSession among them. The first subscription creates the session through the supplied
 * factory and emits the session's event source; later subscriptions reuse it, and disposing the
 * last one disposes the session. Subscribing and unsubscribing run on the given scheduler, and a
 * HookSession throws if it is disposed on a thread other than the one that created it. A static
 * binder mirrors each SharedHook's IsActive flag into SystemHookIsActive and AppHookIsActive.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Threading;
using PInvoke;
using TordaLor.Logging;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using TordaLor.Services;
using PropertyBinder;
using WindowsHook;
using Observable = System.Reactive.Linq.Observable;

namespace TordaLor.Native;

public sealed partial class KeyboardEventsSource : DisposableReactiveObject, IKeyboardEventsSource
{
    /// <summary>
    /// Binding rules are declared once in the static constructor, and each instance activates them
    /// through Attach.
    /// </summary>
    private static readonly Binder<KeyboardEventsSource> Binder = new();
    private static readonly IFluentLog Log = typeof(KeyboardEventsSource).PrepareLogger();
    private readonly SharedHook systemHook;
    private readonly SharedHook appHook;
    private readonly IObservable<IKeyboardMouseEvents> systemSource;
    private readonly IObservable<IKeyboardMouseEvents> appSource;
    private bool systemHookIsActive;

    private bool appHookIsActive;

    static KeyboardEventsSource()
    {
        // Copies each hook's IsActive into the matching public property, so listeners on this
        // object see hook state changes without reaching the private SharedHook fields.
        Binder.Bind(
                x => x.appHook.IsActive)
            .To(x => x.AppHookIsActive);
        Binder.Bind(
                x => x.systemHook.IsActive)
            .To(x => x.SystemHookIsActive);
    }

    public KeyboardEventsSource(IFactory<IKeyboardMouseEvents> globalHookFactory, IFactory<IKeyboardMouseEvents> appHookFactory, IScheduler scheduler)
    {
        systemHook = new SharedHook(
            () => new HookSession("GlobalHook", globalHookFactory)).AddTo(Anchors);

        // SubscribeOn moves both subscription and disposal onto the scheduler, so sessions are
        // created and torn down there. HookSession's thread check then requires teardown to run on
        // the same thread that created the session.
        systemSource = systemHook.Source.SubscribeOn(scheduler);

        appHook = new SharedHook(
            () => new HookSession("ApplicationHook", appHookFactory)).AddTo(Anchors);

        appSource = appHook.Source.SubscribeOn(scheduler);

        // Attach runs only after both hooks exist, because the bindings read appHook and
        // systemHook. The attachment is added to Anchors so it ends with this object.
        Binder.Attach(this).AddTo(Anchors);
    }

    /// <summary>
    /// Each subscriber receives exactly one value, the shared session's event source, and no
    /// completion. The hook stays alive as long as that subscription is kept.
    /// </summary>
    public IObservable<IKeyboardMouseEvents> System => systemSource;

    public IObservable<IKeyboardMouseEvents> Application => appSource;

    public bool SystemHookIsActive
    {
        get => systemHookIsActive;
        private set
        {
            // Repeated values return early, so PropertyChanged fires only on a real change.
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
    /// Shares one HookSession among all subscribers of Source. For example, two subscriptions move
    /// the count from 0 to 1 and create the session, then from 1 to 2 and reuse it. Disposing them
    /// moves the count from 2 to 1, leaving the session up, then from 1 to 0, which disposes it.
    /// </summary>
    private sealed class SharedHook : DisposableReactiveObject
    {
        private static readonly IFluentLog RefLog = typeof(SharedHook).PrepareLogger();
        private readonly Func<HookSession> sessionFactory;
        private readonly object gate = new();
        private HookSession session;
        /// <summary>
        /// Holds the number of live subscriptions; it is changed only under gate.
        /// </summary>
        private int refCount;
        private readonly IObservable<IKeyboardMouseEvents> source;
        private bool isActive;

        public SharedHook(Func<HookSession> sessionFactory)
        {
            this.sessionFactory = sessionFactory;

            source = Observable.Create<IKeyboardMouseEvents>(
                observer =>
                {
                    var anchors = new CompositeDisposable();
                    // The release action is registered before the lock is taken, so disposing the
                    // returned subscription always decrements the count; if a later step in the
                    // lock throws, the catch below gives the count back before rethrowing.
                    Disposable.Create(ReleaseRef).AddTo(anchors);
                    lock (gate)
                    {
                        refCount += 1;
                        try
                        {
                            RefLog.Info($"Incrementing ref count {refCount - 1} -> {refCount}");
                            // Only the first subscriber, or the first one after the count has
                            // fallen back to zero, runs the factory.
                            if (session == null)
                            {
                                RefLog.Info("Creating new session");
                                session = this.sessionFactory();
                                RefLog.Info($"Session {session} is ready");
                            }

                            // Stops a factory that returns null from handing a null source to the
                            // observer.
                            if (session == null)
                            {
                                throw new InvalidOperationException("Failed to create hook");
                            }

                            observer.OnNext(session.Source);
                            IsActive = true;

                            return anchors;
                        }
                        catch
                        {
                            // With no session, the count is handed back directly, because anchors
                            // is never disposed and ReleaseRef would throw at zero. With a
                            // session, disposing anchors runs ReleaseRef, which decrements the
                            // count and may tear the session down.
                            if (session == null)
                            {
                                refCount -= 1;
                            }
                            else
                            {
                                anchors.Dispose();
                            }

                            throw;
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

        private void ReleaseRef()
        {
            lock (gate)
            {
                RefLog.Info($"Decrementing ref count {refCount} -> {refCount - 1}");
                refCount -= 1;

                // While other subscribers remain, the session is kept.
                if (refCount > 0)
                {
                    RefLog.Info($"No more refs are left: {refCount}, dbg={session}");
                    return;
                }

                if (session == null)
                {
                    throw new InvalidOperationException("No hook session could be found");
                }

                RefLog.Info($"Hook session {session} is no longer required and will be terminated");

                // Clearing the field after disposal makes the next subscriber build a fresh
                // session. IsActive turns false only after teardown.
                session.Dispose();
                session = null;

                IsActive = false;
            }
        }
    }

    /// <summary>
    /// Owns one IKeyboardMouseEvents built by the factory, tagged with a process-wide id and the
    /// thread that built it. Disposing the session disposes that source.
    /// </summary>
    private sealed class HookSession : DisposableReactiveObject
    {
        private static long globalIdx;
        private readonly int ownerThreadId;
        private readonly long id;
        private readonly string kind;
        private readonly IKeyboardMouseEvents source;

        public HookSession(string kind, IFactory<IKeyboardMouseEvents> factory)
        {
            // Interlocked keeps ids unique across threads; the first session gets 1.
            id = Interlocked.Increment(ref globalIdx);
            Log.Info($"Session has been created: {this}");
            this.kind = kind;
            source = CreateSource(kind, factory);

            // Recorded after the source is created, on the thread running the constructor;
            // HandleDisposal compares against this value.
            ownerThreadId = Kernel32.GetCurrentThreadId();
            Log.Info($"Session {this} is owned by thread {ownerThreadId}");

            Disposable.Create(
                    HandleDisposal)
                .AddTo(Anchors);
        }

        public IKeyboardMouseEvents Source => source;

        /// <summary>
        /// Calls the factory once and returns its result unchanged; the rest is logging.
        /// </summary>
        private static IKeyboardMouseEvents CreateSource(string kind, IFactory<IKeyboardMouseEvents> factory)
        {
            var instance = default(IKeyboardMouseEvents);
            Log.Info("Subscribing to " + kind + " events");
            Log.Info($"Creating {kind} hooks");
            instance = factory.Create();
            Log.Info($"{kind} hooking session is {instance}");

            return instance;
        }

        /// <summary>
        /// Adds the id, kind and source to this object's ToString text, which the log lines
        /// interpolate.
        /// </summary>
        protected override void FormatToString(ToStringBuilder builder)
        {
            base.FormatToString(builder);
            builder.Append("-");
            builder.AppendParameter("id", id);
            builder.AppendParameter("kind", kind);
            builder.AppendParameter("source", Source);
        }

        private void HandleDisposal()
        {
            var threadId = default(int);
            Log.Info($"Destroying session {this}");
            threadId = Kernel32.GetCurrentThreadId();

            // A mismatch throws before Source.Dispose runs, so the underlying source is left
            // undisposed.
            if (threadId != ownerThreadId)
            {
                Log.Warn($"Thread ID does not match: created on {ownerThreadId} but destroyed on {threadId}");
                throw new InvalidOperationException($"Session {this} was created on thread {ownerThreadId} but is being destroyed on {threadId}");
            }

            Source.Dispose();
            Log.Info($"Destroyed session {this}");
        }
    }
}
