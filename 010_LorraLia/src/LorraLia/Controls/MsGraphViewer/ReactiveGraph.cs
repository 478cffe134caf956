/*
 * Reactive wrapper around a private MSAGL Graph. Callers add, remove and look up nodes and edges
 * through forwarding methods, and the edge and node lists come back as array snapshots. Changes do
 * not announce themselves: WhenUpdated subscribers are notified only when a caller invokes Update,
 * so a batch of edits can be made first and then published with one notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Media;
using Microsoft.Msagl.Core.DataStructures;
using Microsoft.Msagl.Drawing;
using TordaLor.Scaffolding;
using Color = System.Windows.Media.Color;
using Edge = Microsoft.Msagl.Drawing.Edge;

namespace LorraLia.Controls.MsGraphViewer
{
    public sealed class ReactiveGraph : DisposableReactiveObject
    {
        private readonly ISubject<Unit> whenUpdated = new Subject<Unit>();

        private Graph Graph { get; } = new Graph();

        public IObservable<Unit> WhenUpdated => whenUpdated;

        public Color BackgroundColor { get; set; }

        public int EdgeCount => Graph.EdgeCount;

        public int NodeCount => Graph.NodeCount;

        /// <summary>
        /// ToArray copies the current edges, so callers can remove edges from the graph while
        /// looping over the result.
        /// </summary>
        public IReadOnlyList<Edge> Edges => Graph.Edges.ToArray();
        
        public IReadOnlyList<Node> Nodes => Graph.Nodes.ToArray();

        public void RemoveNode(Node node)
        {
            Graph.RemoveNode(node);
        }

        public void RemoveEdge(Edge edge)
        {
            Graph.RemoveEdge(edge);
        }

        public void AddNode(Node node)
        {
            Graph.AddNode(node);
        }

        public Edge AddEdge(string sourceId, string targetId)
        {
            return Graph.AddEdge(sourceId, targetId);
        }

        public Node FindNode(string id)
        {
            return Graph.FindNode(id);
        }

        public IReadOnlyList<Edge> FindEdges(Func<Edge, bool> condition)
        {
            return Graph.Edges.Where(x => condition(x)).ToList();
        }
        
        public IReadOnlyList<Edge> FindEdges(string source, string target)
        {
            // Matches by source and target node id strings and returns every match, so parallel
            // edges between the same pair all come back. An empty array means there is no such
            // edge.
            return Graph.Edges.Where(x => x.Source == source && x.Target == target).ToArray();
        }
        
        public Edge FindEdge(string source, string target)
        {
            // Uses the same match as above but returns only the first edge, or null when the pair
            // has no edge.
            return Graph.Edges.Where(x => x.Source == source && x.Target == target).FirstOrDefault();
        }

        public void Update()
        {
            // Pushes Unit's default value, which carries no data; subscribers must read the graph
            // again to see what changed.
            whenUpdated.OnNext(default);
        }
    }
}
