/*
 * Runs a compiled aura script and returns its result. Each run first gets a scripting context for
 * the current Context and then continues into ExecuteScript with it. Contexts are cached per
 * Context, so later runs share the first context task. Every request is also pushed onto
 * _ContextCss as a pending TaskCompletionSource before it is resolved. Subclasses can change how
 * the sandbox globals are built, which container extensions are added, and how the script itself
 * is run.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Repl.Nuget;
using LorraLia.Repl.Visitors;
using LorraLia.Scripting.Api;
using LorraLia.Scripting.DependencyInjection;
using LorraLia.Scripting.Rewriters;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using TordaLor.Scaffolding;
using Unity;
using Unity.Injection;
using System.Reactive.Disposables;
using System.Runtime.Loader;
using System.Runtime.Versioning;
using Unity.Resolution;

namespace LorraLia.Scripting
{
    public partial class AuraScriptRunner<TSandbox> : DisposableReactiveObject, ICanSetContext, IAuraScriptRunner
        where TSandbox : IAuraScriptSandbox
    {
        public TordaLor.Logging.IFluentLog Log { get; }
        public IEyeContext Context { get; set; }
        public IAuraScript Script { get; }
        public IUnityContainer ChildContainer { get; }
        public IObservable<AuraEvent> LoggingEvents { get; }
        
        [Dependency]
        public INuGetResolver NuGetResolver { get; init; }
        /// <summary>
        /// Forwards to Run&lt;object&gt;, so a value-type script result comes back boxed.
        /// </summary>
        public Task<object> Run(CancellationToken cancellationToken = default)
        {
            return Run<object>(cancellationToken);
        }

        public Task<TResult> Run<TResult>(CancellationToken cancellationToken = default)
        {
            // ContinueWith also runs when the context task failed; reading ctxTask.Result then
            // throws, and that fault is carried by the continuation. Unwrap flattens the nested
            // Task<Task<TResult>> so callers await the script result directly.
            return GetOrCreateContext(cancellationToken)
               .ContinueWith((ctxTask, sp) => ExecuteScript<TResult>(ctxTask.Result, cancellationToken), this, cancellationToken)
               .Unwrap();
        }

        public Task<IScriptingApiContext> GetOrCreateContext(CancellationToken cancellationToken = default)
        {
            // The completion source is published on _ContextCss before it is filled, so
            // subscribers see the request while it is still pending.
            var taskCompletionSource = new TaskCompletionSource<IScriptingApiContext>();
            _ContextCss.OnNext(taskCompletionSource);
            using var linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // The cache is keyed by the context, so repeated calls for the same aura reuse the first
            // context task, including one that failed or was cancelled.
            _ContextCache.GetOrAdd(Context, aid => InvokeCreateScriptingContext(Context, linkedCancellation.Token))
               .ToObservable()
               .PipeToTaskCompletionSource(taskCompletionSource);

            // This task completes only when the cached context task, piped through the observable,
            // completes into the source.
            return taskCompletionSource.Task;
        }

        /// <summary>
        /// Hook for building the script globals; by default the sandbox type is resolved from the
        /// script's own container.
        /// </summary>
        protected virtual TSandbox CreateGlobals(IUnityContainer scriptContainer)
        {
            return scriptContainer.Resolve<TSandbox>();
        }
        
        /// <summary>
        /// Hook for configuring the script container; the default adds the tracking extension.
        /// </summary>
        protected virtual void AddExtensions(IUnityContainer scriptContainer)
        {
            scriptContainer.AddNewExtension<AuraScriptTrackingExtension>();
        }
        
        protected virtual async Task<TResult> Run<TResult>(TSandbox globals, CancellationToken cancellationToken = default)
        {
            var state = await Script.RunAsync(globals, cancellationToken).ConfigureAwait(false);
            // ReturnValue is cast without a check. A result of another type throws
            // InvalidCastException, and a null result with a value-type TResult throws
            // NullReferenceException.
            return (TResult) state.ReturnValue;
        }
    }
}
