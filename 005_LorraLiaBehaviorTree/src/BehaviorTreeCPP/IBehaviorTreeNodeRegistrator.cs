/*
 * Contract for registering a node type by its Type object.
 */
using System;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP
{
    public interface IBehaviorTreeNodeRegistrator
    {
        void RegisterNode(Type nodeType);
    }
}
