/*
 * Builds the full code of a script by gathering it and every script it references, directly or
 * transitively. It orders them so that each dependency comes before the scripts that use it, then
 * joins their sources under name banners. A reference cycle stops composition with an exception.
 * The nested view model exposes the scripts among an aura context's linked auras and can mirror
 * such a collection into its own list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using DynamicData;
using DynamicData.Binding;
using LorraLia.CsScriptAuras.Scripting;
using LorraLia.Shared;
using QuikGraph;
using QuikGraph.Algorithms;
using QuikGraph.Algorithms.Search;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using ReactiveUI;

namespace LorraLia.CsScriptAuras.Services
{
    internal sealed class ScriptDependencyService : IScriptDependencyService
    {
        private static readonly IFluentLog Log = typeof(IScriptDependencyService).PrepareLogger();

        /// <summary>
        /// Wraps a script's source in comment banners that carry its name, so each block of the
        /// composed code can be traced back to its script: "//", "// Script A", "//", then the
        /// source, then "//".
        /// </summary>
        private static string FormatScript(IScriptReference script)
        {
            var builder = new StringBuilder();
            builder.AppendLine("//");
            builder.AppendLine("// " + script.ScriptName);
            builder.AppendLine("//");
            builder.AppendLine(script.SourceCode);
            builder.AppendLine("//");
            return builder.ToString();
        }

        public string ComposeScripts(IScriptReference script)
        {
            var linkedScripts = GetOrderedScripts(script);
            // Blocks are separated by two newlines, on top of the line break each block already
            // ends with.
            return linkedScripts.Select(FormatScript).JoinStrings(Environment.NewLine + Environment.NewLine);
        }

        /// <summary>
        /// Sorts by reverse finishing order of a depth-first search over edges that point from a
        /// dependency to its dependent, which is a topological sort. If A references B, B comes
        /// first, and the starting script comes last because every collected script leads to it.
        /// </summary>
        private static ReadOnlyCollection<IScriptReference> GetOrderedScripts(IScriptReference script)
        {
            var allScripts = new HashSet<IScriptReference>();
            CollectScripts(script, allScripts);
            // Passing true allows parallel edges, so a reference listed twice just adds a
            // duplicate edge.
            var scriptGraph = new AdjacencyGraph<IScriptReference, TaggedEdge<IScriptReference, string>>(true);
            foreach (var node in allScripts)
            {
                scriptGraph.AddVertex(node);
                foreach (var dependency in node.ScriptReferences)
                {
                    scriptGraph.AddVerticesAndEdge(new TaggedEdge<IScriptReference, string>(dependency, node, dependency.ScriptName + " -> " + node.ScriptName));
                }
            }

            // The check comes before the search because reverse finishing order is only a valid
            // ordering on an acyclic graph. The message lists every edge tag, not just those in
            // the cycle.
            if (!scriptGraph.IsDirectedAcyclicGraph())
            {
                throw new InvalidOperationException($"Unexpected circular reference detected: {scriptGraph.Edges.Select(x => x.Tag).DumpToString()}");
            }
            var result = new List<IScriptReference>();
            var dfs = new DepthFirstSearchAlgorithm<IScriptReference, TaggedEdge<IScriptReference, string>>(scriptGraph);
            // FinishVertex fires once a vertex and everything reachable from it are done, so
            // result fills with dependents first. The subscription is disposed when the method
            // returns.
            using var disposable = Observable.FromEvent<VertexAction<IScriptReference>, IScriptReference>(x => dfs.FinishVertex += x, x => dfs.FinishVertex -= x).Subscribe(result.Add);

            dfs.Compute();
            // With A referencing B and B referencing C, the edges are C->B and B->A. Whichever
            // vertex the search starts from, the vertices finish as A, B, C, and reversing that
            // gives C, B, A.
            result.Reverse();

            return result.ToReadOnlyObservableCollection();
        }

        private static void CollectScripts(IScriptReference script, ISet<IScriptReference> scripts)
        {
            // The set check stops at repeated or cyclic references, so the walk ends even when
            // there is a cycle, which the graph check then reports. Null entries are skipped.
            if (script == null || !scripts.Add(script))
            {
                return;
            }

            foreach (var scriptReference in script.ScriptReferences)
            {
                CollectScripts(scriptReference, scripts);
            }
        }

        private sealed class AuraScriptsViewModel : DisposableReactiveObject
        {
            private readonly ObservableAsPropertyHelper<IAuraContext> auraContext;
            private readonly SourceList<IScriptReference> linkedScriptsSource = new SourceList<IScriptReference>();
            private readonly ReadOnlyObservableCollection<IScriptReference> linkedScripts;

            public IAuraContext AuraContext => auraContext.Value;

            public ReadOnlyObservableCollection<IScriptReference> LinkedScripts => linkedScripts;

            /// <summary>
            /// A null context yields one empty collection. Otherwise each subscriber gets a live
            /// collection of the context's linked auras that are scripts, kept in sync until that
            /// subscription is disposed.
            /// </summary>
            private static IObservable<ReadOnlyObservableCollection<IScriptReference>> GetLinkedScripts(IAuraContext context)
            {
                if (context == null)
                {
                    return Observable.Return(new ReadOnlyObservableCollection<IScriptReference>(new ObservableCollection<IScriptReference>()));
                }

                return Observable.Create<ReadOnlyObservableCollection<IScriptReference>>(observer =>
                {
                    var subscription = context
                        .LinkedAuras
                        .ToObservableChangeSet()
                        .Filter(x => x is IScriptReference)
                        .Transform(x => (IScriptReference) x)
                        .Bind(out var scripts)
                        .Subscribe();
                    // The collection is emitted only once; later changes arrive through the
                    // collection itself, not as new values.
                    observer.OnNext(scripts);
                    return subscription;
                });
            }

            private static readonly IFluentLog Log = typeof(AuraScriptsViewModel).PrepareLogger();

            /// <summary>
            /// Observable.Using ties the mirroring to the subscription. Subscribing clears the list
            /// and starts copying the scripts into it, disposing stops the copying, and Never keeps
            /// the subscription open without emitting values.
            /// </summary>
            private IObservable<Unit> PopulateLinkedScripts(ReadOnlyObservableCollection<IScriptReference> scripts)
            {
                IDisposable Factory()
                {
                    linkedScriptsSource.Clear();
                    return scripts.ToObservableChangeSet().PopulateInto(linkedScriptsSource);
                }
                return Observable.Using(Factory, _ => Observable.Never<Unit>());
            }
        }
    }
}
