// Stand-in for Microsoft.Msagl.Drawing (not served): a graph of nodes keyed by id and of directed
// edges between node ids, without layout or rendering.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Msagl.Drawing;

public class Node
{
    public Node(string id)
    {
        Id = id;
        LabelText = id;
    }

    public string Id { get; }

    public string LabelText { get; set; }
}

public class Edge
{
    public Edge(string source, string target)
    {
        Source = source;
        Target = target;
    }

    public string Source { get; }

    public string Target { get; }
}

public class Graph
{
    private readonly Dictionary<string, Node> nodes = new();
    private readonly List<Edge> edges = new();

    public IEnumerable<Node> Nodes => nodes.Values;

    public IEnumerable<Edge> Edges => edges;

    public int NodeCount => nodes.Count;

    public int EdgeCount => edges.Count;

    public void AddNode(Node node)
    {
        nodes[node.Id] = node;
    }

    public Node FindNode(string id)
    {
        return id != null && nodes.TryGetValue(id, out var node) ? node : null;
    }

    /// <summary>
    /// Adds the edge, creating the source and target nodes that do not exist yet.
    /// </summary>
    public Edge AddEdge(string source, string target)
    {
        if (FindNode(source) == null)
        {
            AddNode(new Node(source));
        }

        if (FindNode(target) == null)
        {
            AddNode(new Node(target));
        }

        var edge = new Edge(source, target);
        edges.Add(edge);
        return edge;
    }

    public void RemoveEdge(Edge edge)
    {
        edges.Remove(edge);
    }

    /// <summary>
    /// Removes the node together with every edge that starts or ends at it.
    /// </summary>
    public void RemoveNode(Node node)
    {
        if (node == null || !nodes.Remove(node.Id))
        {
            return;
        }

        edges.RemoveAll(x => x.Source == node.Id || x.Target == node.Id);
    }
}
