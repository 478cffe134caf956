/*
 * Stores nodes keyed by BTNodeId; Add returns an IDisposable, and TryGet returns a Boolean with
 * the node.
 */
using System;
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree.Services;

public interface IBTNodeStorage
{
    IDisposable Add(INode node);

    Boolean TryGet(BTNodeId nodeId, out INode node);

    INode Get(BTNodeId nodeId);
}
