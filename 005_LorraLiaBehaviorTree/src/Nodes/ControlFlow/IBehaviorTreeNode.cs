/*
 * Combines control-flow node and behavior-tree properties with a settable IsShared flag.
 */
using System;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

public interface IBehaviorTreeNode : IControlFlowNode, INode<BehaviorTreeNodeProperties>
{
    Boolean IsShared { get; set; }
}
