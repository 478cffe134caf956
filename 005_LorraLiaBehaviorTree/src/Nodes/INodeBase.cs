/*
 * Base contract for behavior tree nodes. It combines object, node and serialization interfaces
 * with adding a typed child from properties and cloning properties.
 */
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared;
using LorraLia.Shared.Scaffolding;
using LorraLia.Shared.Services;
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes;

public interface INodeBase : IAuraObject, INode, IBehaviorTreeSerializable
{
    TNode AddChild<TNode>(INodeProperties nodeProperties)
        where TNode : INodeBase;
    
    IAuraProperties Clone();
}
