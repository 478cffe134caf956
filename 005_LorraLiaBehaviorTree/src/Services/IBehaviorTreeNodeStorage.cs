/*
 * Adds nodes, with Add returning an IDisposable, and looks them up by BehaviorTreeNodeId through
 * Get or TryGet.
 */
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree.Services;

public interface IBehaviorTreeNodeStorage
{
    IDisposable Add(INodeBase node);

    bool TryGet(BehaviorTreeNodeId nodeId, out INodeBase node);

    INodeBase Get(BehaviorTreeNodeId nodeId);
}
