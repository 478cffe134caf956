/*
 * Adds to IAuraObject and IBTNode a typed child-adding method and property cloning that includes
 * children only when asked.
 */
using System;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared;

namespace LorraLia.BehaviorTree.Nodes;

public interface INode : IAuraObject, IBTNode
{
    TNode AddChild<TNode>(IBTNodeProperties nodeProperties) where TNode: INode;

    IBTNodeProperties CloneProperties(Boolean includeChildren = false);
}
