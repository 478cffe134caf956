/*
 * Turns user C# source into a compiled script executor and runs it.
 * ScriptRunContext.CompileAndLoad gathers this action and every script it references, directly or
 * through other scripts, in dependency-first order with a cycle check. It wraps each one with a
 * name banner, joins them, and passes the result through MakeScriptSource, which validates the
 * code and expands the template. PrepareScript then compiles the code with the CS-Script Roslyn
 * evaluator and injects the contexts. State goes to Compiling and then to Success or Failure, and
 * ExecuteInternal refuses to run unless State is Success and an executor exists.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using LorraLia.OnTopReplica;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Modularity;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using CSScriptLib;
using TordaLor;
using TordaLor.Logging;
using TordaLor.Native;
using TordaLor.Scaffolding;
using QuikGraph;
using QuikGraph.Algorithms;
using QuikGraph.Algorithms.Search;
using ReactiveUI;
using Unity;

namespace LorraLia.CsScriptAuras.Actions.ExecuteScript
{
    internal sealed partial class ExecuteScriptAction : AuraActionBase<ExecuteScriptActionProperties>
    {
        private static readonly IFluentLog Log = typeof(ExecuteScriptAction).PrepareLogger();
        /// <summary>
        /// Matches a directive such as "///&lt;System.IO&gt;" plus any whitespace after it. Group 1
        /// becomes an extra using, and the whole match is stripped from the code before the
        /// template is expanded.
        /// </summary>
        private static readonly Regex FormattingRegex = new(@"\/\/\/<(.*)>\s*", RegexOptions.Compiled | RegexOptions.Multiline);

        /// <summary>
        /// Backs ScriptExecutor, which ExecuteInternal requires to be non-null.
        /// </summary>
        private readonly ObservableAsPropertyHelper<IScriptExecutor?> ScriptExecutorHelper;
        private string? sourceCode;
        private bool showScriptLog;
        /// <summary>
        /// Cleared at the start of each CompileAndLoad and refilled in its finally block, so it
        /// only ever holds the messages of the latest compile attempt.
        /// </summary>
        private readonly SourceList<string> internalCompilationLog = new();
        /// <summary>
        /// Holds the last successfully expanded template. It keeps the previous value if
        /// preparation throws before the assignment in CompileAndLoad.
        /// </summary>
        private string fullScriptCode;
        private ScriptState state;

        /// <summary>
        /// Limits the joined source of all linked scripts, banners included, not just this action's
        /// own SourceCode.
        /// </summary>
        public int MaxUserCodeLength { get; }

        public IAuraListStateEvaluator LinkedAuras { get; }

        public ReadOnlyObservableCollection<string> CompilationLog { get; }

        /// <summary>
        /// Direct dependencies only; GetLinkedScriptsFlat follows them transitively.
        /// </summary>
        public ReadOnlyObservableCollection<ExecuteScriptAction> ScriptReferences { get; }

        [AuraProperty]
        public string SourceCode
        {
            get => sourceCode;
            set => RaiseAndSetIfChanged(ref sourceCode, value);
        }
        
        public string FullScriptCode
        {
            get => fullScriptCode;
            private set => RaiseAndSetIfChanged(ref fullScriptCode, value);
        }

        public bool ShowScriptLog
        {
            get => showScriptLog;
            set => RaiseAndSetIfChanged(ref showScriptLog, value);
        }

        public IScriptExecutor? ScriptExecutor => ScriptExecutorHelper.Value;

        public ScriptState State
        {
            get => state;
            set => RaiseAndSetIfChanged(ref state, value);
        }

        public override string ActionName => "CsScript";

        public override string ActionDescription => "Executes custom c# script";

        /// <summary>
        /// The banner lines and the script name count toward MaxUserCodeLength, because the length
        /// check runs on the joined text.
        /// </summary>
        private static string StringifyUserLinkedScript(ExecuteScriptAction action)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"// ===========================================================================");
            sb.AppendLine($"// Script name: {action.Context.Name}");
            sb.AppendLine($"// ===========================================================================");
            sb.AppendLine(action.SourceCode);
            sb.AppendLine($"// ===========================================================================");
            return sb.ToString();
        }

        private ReadOnlyCollection<ExecuteScriptAction> GetLinkedScriptsFlat()
        {
            // The HashSet makes a script shared by several dependents appear only once.
            var executionQueue = new HashSet<ExecuteScriptAction>();
            BuildFlatNodeReferenceList(this, executionQueue);

            // Edges run from a dependency to the script that uses it, so every script must come
            // after the source of each of its incoming edges.
            var graph = new AdjacencyGraph<ExecuteScriptAction, TaggedEdge<ExecuteScriptAction, string>>(false);
            foreach (var node in executionQueue)
            {
                // Added explicitly so that scripts without references still become vertices and
                // are emitted.
                graph.AddVertex(node);
                foreach (var dependency in node.ScriptReferences)
                {
                    graph.AddVerticesAndEdge(new TaggedEdge<ExecuteScriptAction, string>(dependency, node, $"{dependency.Context.Name} is a dependency of {node.Context.Name}"));
                }
            }

            // Check that this doesn't contain cycles
            if (!graph.IsDirectedAcyclicGraph())
            {
                // The message lists every edge tag, not only the edges on the cycle.
                throw new InvalidOperationException($"Internal error. Dependecy graph cotnains cycle - {graph.Edges.Select(x => x.Tag).DumpToString()}");
            }

            var linkedScripts = new List<ExecuteScriptAction>();

            // We use DFS here because it appends the end vertices last
            var dfs = new DepthFirstSearchAlgorithm<ExecuteScriptAction, TaggedEdge<ExecuteScriptAction, string>>(graph);

            // FinishVertex fires once all of a vertex's dependents are finished, so dependents
            // finish before their dependencies. Reversing the list then yields dependencies first.
            // Example: if A references B and B references C, the edges are C→B and B→A, the finish
            // order is A, B, C, and the reversed order is C, B, A.
            using var _ = Observable
                          .FromEvent<VertexAction<ExecuteScriptAction>, ExecuteScriptAction>(x => dfs.FinishVertex += x, x => dfs.FinishVertex -= x)
                          .Subscribe(linkedScripts.Add);
            dfs.Compute();
            linkedScripts.Reverse();

            return linkedScripts.ToReadOnlyObservableCollection();
        }

        /// <summary>
        /// Stops at null or at an already visited script, so a reference cycle cannot recurse
        /// forever here; IsDirectedAcyclicGraph reports the cycle afterwards.
        /// </summary>
        private void BuildFlatNodeReferenceList(ExecuteScriptAction? action, HashSet<ExecuteScriptAction> executionQueue)
        {
            if (action == null || !executionQueue.Add(action))
            {
                return;
            }

            foreach (var item in action.ScriptReferences)
            {
                BuildFlatNodeReferenceList(item, executionQueue);
            }
        }

        /// <summary>
        /// Blocks on the executor's own CancellationToken. Wait throws OperationCanceledException
        /// if that token fires before the task ends, and an AggregateException if the script
        /// faults.
        /// </summary>
        protected override void ExecuteInternal(CancellationToken cancellationToken)
        {
            try
            {
                var scriptExecutor = ScriptExecutor;
                if (scriptExecutor == null || State != ScriptState.Success)
                {
                    throw new ApplicationException("Assertion failed, execution of script without its source loaded");
                }

                scriptExecutor.Execute().Wait(scriptExecutor.CancellationToken);

                // Covers a cancellation that is requested after the script's task has already
                // completed, which Wait does not throw for.
                if (scriptExecutor.CancellationToken.IsCancellationRequested)
                {
                    Log.Debug("OperationCancelled");
                }
            }
            catch (OperationCanceledException)
            {
                Log.Debug("OperationCanceled");
            }
            catch (Exception e)
            {
                // Wraps everything else, including the assertion above and AggregateException from
                // Wait, with the caught exception's message.
                throw new ApplicationException("CustomScript failed: " + e.Message, e);
            }
        }

        protected override void VisitLoad(ExecuteScriptActionProperties properties)
        {
            SourceCode = properties.SourceCode;
            ShowScriptLog = properties.ShowScriptLog;
            // A missing ScriptReferences value becomes fresh empty properties, so LinkedAuras is
            // never given null.
            LinkedAuras.Properties = properties.ScriptReferences ?? new AuraEvaluatorProperties();
        }

        protected override void VisitSave(ExecuteScriptActionProperties properties)
        {
            // Writes the backing fields directly, without change notification.
            properties.SourceCode = sourceCode;
            properties.ShowScriptLog = showScriptLog;
            properties.ScriptReferences = LinkedAuras.Properties;
        }

        /// <summary>
        /// Has no await, so it runs synchronously and its exceptions surface through the returned
        /// task. Whitespace-only code is rejected, and a length exactly equal to the limit is
        /// allowed. The returned request has no container or contexts; CompileAndLoad adds them
        /// with a with-expression.
        /// </summary>
        private static async Task<CompilationRequest> MakeScriptSource(string userScript, int maxUserCodeLength, ISourceList<string> sourceList)
        {
            try
            {
                using var stepTimer = new BenchmarkTimer("Check complete", Log);
                sourceList.Add("Preparing script code...");
                if (string.IsNullOrWhiteSpace(userScript))
                {
                    throw new ArgumentException("Empty script");
                }
                if (userScript.Length > maxUserCodeLength)
                {
                    throw new ArgumentException($"Code is too long, max length is {maxUserCodeLength}, actual {userScript.Length}");
                }
                var references = MatchReferencedNamespaces(userScript);
                var expanded = ExpandTemplate(userScript, references);

                stepTimer.Step("Done");
                return new CompilationRequest()
                {
                    UserCode = userScript,
                    ScriptCode = expanded,
                };
            }
            catch (Exception e)
            {
                sourceList.Add($"Exception during script preparation - {e.Message}");
                throw;
            }
        }

        private static async Task<IScriptExecutor> PrepareScript(CompilationRequest script, ISourceList<string> sourceList)
        {
            try
            {
                using var stepTimer = new BenchmarkTimer("Prepare script", Log);
                sourceList.Add($"Preparing script...");
                stepTimer.Step("Creating evaluator");

                // Configures a clone instead of the global evaluator, adding the assemblies found
                // from the script code plus the core domain assemblies.
                var evaluator = CSScript.RoslynEvaluator.Clone(true).ReferenceAssembliesFromCode(script.ScriptCode).ReferenceDomainAssemblies(DomainAssemblies.CoreOnly);
                stepTimer.Step("Evaluator prepared");
                // Compilation runs on the thread pool, so the awaiting caller is not blocked while
                // Roslyn compiles.
                var scriptExecutor = await Task.Run(() => evaluator.LoadCode<IScriptExecutor>(script.ScriptCode));

                stepTimer.Step("Prepare script");
                // The contexts and container are injected only after loading succeeds.
                scriptExecutor.SetAuraContext(script.AuraContext);
                scriptExecutor.SetSharedContext(script.SharedContext);
                scriptExecutor.SetContainer(script.Container);
                stepTimer.Step("Set fields");

                sourceList.Add($"Compiled successfully in {stepTimer.Elapsed.TotalMilliseconds:F0}");

                return scriptExecutor;
            }
            catch (Exception e)
            {
                sourceList.Add($"Failed to prepare script - {e.Message}");
                throw;
            }
        }

        /// <summary>
        /// The using lines are substituted before the user code is inserted, so marker text inside
        /// user code is not touched by the first Replace. The directives are removed from the user
        /// code but remain as usings.
        /// </summary>
        private static string ExpandTemplate(string userScript, string[] references)
        {
            userScript = FormattingRegex.Replace(userScript, string.Empty);
            return CodeTemplate.Replace(ScriptUserCodeMarker, string.Join(Environment.NewLine, references.Select(x => $"using {x};"))).Replace(ScriptCodeCodeMarker, userScript);
        }

        /// <summary>
        /// The result is the fixed list followed by the directive captures. Empty names, such as
        /// those from "///&lt;&gt;", are dropped, and Distinct keeps the first occurrence, so
        /// repeating an already listed namespace adds nothing.
        /// </summary>
        private static string[] MatchReferencedNamespaces(string userScript)
        {
            var all = new List<string>
            {
                typeof(IScriptExecutor).Namespace, 
                typeof(ISharedContext).Namespace,
                typeof(IAuraContext).Namespace,
                typeof(IObservableCache<,>).Namespace,
                
                typeof(IUnityContainer).Namespace, 
                typeof(ScriptExecutorBase).Namespace,
                
                typeof(Process).Namespace,
                typeof(ObjectExtensions).Namespace,
                typeof(Enumerable).Namespace,
                typeof(Dictionary<,>).Namespace, 
                typeof(Array).Namespace,
                typeof(System.Collections.ArrayList).Namespace,
                typeof(List<>).Namespace,
                typeof(System.Reflection.BindingFlags).Namespace,
                typeof(ReactiveRectangle).Namespace,
                typeof(Task).Namespace, 
                typeof(Thread).Namespace, 
                typeof(Observable).Namespace, 
                typeof(AuraModelExtensions).Namespace, 
                typeof(IAuraCore).Namespace, 
                typeof(IAuraTrigger).Namespace, 
                typeof(IAuraAction).Namespace, 
                typeof(IComplexAuraAction).Namespace, 
                typeof(IComplexAuraTrigger).Namespace, 
                typeof(IComplexAuraCore).Namespace, 
                typeof(IOverlayViewModel).Namespace, 
            };
            foreach (Match match in FormattingRegex.Matches(userScript))
            {
                all.Add(match.Groups[1].Value);
            }

            return all.Where(x => !string.IsNullOrEmpty(x)).Distinct().ToArray();
        }

        /// <summary>
        /// A record, so CompileAndLoad can copy it with a with-expression and add the runtime
        /// context.
        /// </summary>
        private sealed record CompilationRequest
        {
            public string UserCode { get; init; }
            
            public string ScriptCode { get; init; }
            
            public IUnityContainer Container { get; init; }
            
            public IAuraContext AuraContext { get; init; }
            
            public ISharedContext SharedContext { get; init; }
        }

        private sealed class ScriptLinkage : DisposableReactiveObject
        {
            private readonly ObservableAsPropertyHelper<IAuraContext> auraContext;
            private readonly SourceList<ExecuteScriptAction> linkedScriptsSource;

            public IAuraContext AuraContext => auraContext.Value;

            public ReadOnlyObservableCollection<ExecuteScriptAction> LinkedScripts { get; }

            /// <summary>
            /// Each subscription clears the target and then mirrors the given collection into it.
            /// Observable.Never keeps that mirror alive until the subscription is disposed, and
            /// disposal then tears down the PopulateInto binding.
            /// </summary>
            private IObservable<Unit> BindLinkedScripts(ReadOnlyObservableCollection<ExecuteScriptAction> scripts)
            {
                return Observable.Using(
                    () =>
                    {
                        // Clearing first stops a re-subscription from duplicating items left over
                        // from an earlier binding.
                        linkedScriptsSource.Clear();
                        return scripts.ToObservableChangeSet().PopulateInto(linkedScriptsSource);
                    },
                    _ => Observable.Never<Unit>());
            }
        }

        private sealed class ScriptRunContext
        {
            /// <summary>
            /// All three fields must be assigned before CompileAndLoad runs, because it
            /// dereferences each of them.
            /// </summary>
            public ExecuteScriptAction action;
            public IUnityContainer container;
            public ISharedContext sharedContext;

            /// <summary>
            /// Never throws. On any failure it logs, sets State to Failure and returns null; the
            /// Unit argument is ignored.
            /// </summary>
            public async Task<IScriptExecutor?> CompileAndLoad(Unit _)
            {
                // Per-run log; its entries reach the action's log only in the finally block, after
                // any failure summary.
                var scriptLog = new SourceList<string>();
                action.internalCompilationLog.Clear();
                try
                {
                    action.State = ScriptState.Compiling;
                    // The flat list ends with this action itself, because it depends on all the
                    // others, so its code comes last in the joined source.
                    var sourceCodeWithDependencies = action.GetLinkedScriptsFlat().Select(StringifyUserLinkedScript).JoinStrings(Environment.NewLine + Environment.NewLine);
                    var expanded = await MakeScriptSource(sourceCodeWithDependencies, action.MaxUserCodeLength, scriptLog);
                    // Set before compilation, so the expanded code is visible even when compiling
                    // fails.
                    action.FullScriptCode = expanded.ScriptCode;
                    expanded = expanded with
                    {
                        Container = container,
                        AuraContext = action.Context,
                        SharedContext = sharedContext,
                    };
                    var scriptExecutor = await PrepareScript(expanded, scriptLog);
                    action.State = ScriptState.Success;
                    return scriptExecutor;
                }
                catch (Exception e)
                {
                    Log.Warn("Failed to prepare or compile the script", e);
                    // Added before the finally block runs, so the failure summary precedes the
                    // step messages from scriptLog.
                    action.internalCompilationLog.Add("Failed to prepare the code - " + e.Message);
                    action.State = ScriptState.Failure;
                    return null;
                }
                finally
                {
                    action.internalCompilationLog.AddRange(scriptLog.Items);
                }
            }
        }
    }
}
