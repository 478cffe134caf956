using System;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.Repl;
using LorraLia.Repl.Scaffolding;
using LorraLia.Scripting.Api;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using Microsoft.CodeAnalysis;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using Unity;
using Unity.Lifetime;

namespace LorraLia.Scripting
{
    /// <summary>
    /// Scripting contexts are made once per aura context, each with its own child container of
    /// <see cref="ChildContainer"/> that holds the aura context; every run resolves a fresh sandbox in a
    /// container of its own under it, which is disposed when the run ends.
    /// </summary>
    public partial class AuraScriptRunner<TSandbox>
    {
        private readonly ConcurrentDictionary<IEyeContext, Task<IScriptingApiContext>> _ContextCache = new();
        private readonly Subject<TaskCompletionSource<IScriptingApiContext>> _ContextCss = new();
        private readonly Subject<AuraEvent> loggingEvents = new();

        public AuraScriptRunner(IAuraScript script, IUnityContainer container)
        {
            Script = script;
            Log = GetType().PrepareLogger().WithSuffix(script.Title);
            ChildContainer = container.CreateChildContainer();
            LoggingEvents = loggingEvents;
            Anchors.Add(Disposable.Create(() =>
            {
                foreach (var contextTask in _ContextCache.Values)
                {
                    if (contextTask.IsCompletedSuccessfully)
                    {
                        contextTask.Result.Anchors.Dispose();
                    }
                }
            }));
            Anchors.Add(ChildContainer);
            Anchors.Add(_ContextCss);
            Anchors.Add(loggingEvents);
        }

        private async Task<IScriptingApiContext> InvokeCreateScriptingContext(IEyeContext context, CancellationToken cancellationToken)
        {
            var solution = await Script.GetCurrentSolution(cancellationToken).ConfigureAwait(false);
            var projectVersion = await solution.GetProjectOrThrow(Script.ScriptProjectId).GetDependentVersionAsync(cancellationToken).ConfigureAwait(false);
            var container = ChildContainer.CreateChildContainer();
            container.RegisterInstance(context, new ExternallyControlledLifetimeManager());
            var scriptingContext = new ScriptingApiContext
            {
                ScriptDocumentId = Script.ScriptDocumentId,
                Solution = solution,
                Container = container,
                WorkspaceVersion = solution.GetWorkspaceVersion(),
                ProjectVersionStamp = projectVersion,
            };
            scriptingContext.Anchors.Add(container);
            return scriptingContext;
        }

        /// <summary>
        /// A failed run is logged, published to <see cref="LoggingEvents"/> and rethrown; a cancelled run is only
        /// rethrown.
        /// </summary>
        private async Task<TResult> ExecuteScript<TResult>(IScriptingApiContext context, CancellationToken cancellationToken)
        {
            using var scriptContainer = context.Container.CreateChildContainer();
            AddExtensions(scriptContainer);
            var globals = CreateGlobals(scriptContainer);
            using var executionAnchors = new CompositeDisposable();
            globals.ExecutionAnchors = executionAnchors;
            globals.cancellationToken = cancellationToken;
            globals.AddContext(context);
            try
            {
                return await Run<TResult>(globals, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) when (!cancellationToken.IsCancellationRequested)
            {
                Log.Warn($"Script {Script.Title} failed", e);
                var text = $"Script {Script.Title} failed: {e.Message}";
                loggingEvents.OnNext(new AuraEvent(text)
                {
                    Text = text,
                    Error = e,
                    Loglevel = FluentLogLevel.Error,
                    Context = Context,
                });
                throw;
            }
        }

        private sealed class ScriptingApiContext : IScriptingApiContext
        {
            public DocumentId ScriptDocumentId { get; init; }

            public Solution Solution { get; init; }

            public IUnityContainer Container { get; init; }

            public int WorkspaceVersion { get; init; }

            public VersionStamp ProjectVersionStamp { get; init; }

            public CompositeDisposable Anchors { get; } = new();
        }
    }
}
