/*
 * Node named "Behavior Tree" that allows at most one input and one output.
 */
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "Behavior Tree")]
public sealed class BehaviorTreeNode : NodeBase<BehaviorTreeNodeProperties>, IBehaviorTreeNode
{
    public override int MaxInputs => 1;
    public override int MaxOutputs => 1;
}
