/*
 * Sealed node type for a single behavior tree, typed by BehaviorTreeNodeProperties and exposed
 * through IBehaviorTreeNode.
 */
namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.BehaviorTree.Nodes.Decorators;
using JetBrains.Annotations;
using TordaLor.Scaffolding;

public sealed class BehaviorTreeNode : NodeBase<BehaviorTreeNodeProperties>, IBehaviorTreeNode
{
    public override string XmlName => nameof(BehaviorTreeNode);
}
