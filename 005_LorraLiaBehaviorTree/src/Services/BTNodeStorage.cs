using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Disposables;
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree.Services;

/// <summary>
/// The nodes known by their NodeId, so editors can find the node behind an id.
/// </summary>
public sealed class BTNodeStorage : IBTNodeStorage
{
    private readonly ConcurrentDictionary<BTNodeId, INode> nodesById = new();

    public IDisposable Add(INode node)
    {
        nodesById[node.NodeId] = node;
        return Disposable.Create(() => nodesById.TryRemove(new KeyValuePair<BTNodeId, INode>(node.NodeId, node)));
    }

    public bool TryGet(BTNodeId nodeId, out INode node)
    {
        return nodesById.TryGetValue(nodeId, out node);
    }

    public INode Get(BTNodeId nodeId)
    {
        return TryGet(nodeId, out var node) ? node : throw new KeyNotFoundException($"Node {nodeId} is not stored");
    }
}
