/*
 * Control-flow node for a behavior tree that accepts up to two input connections and up to two
 * output connections.
 */
namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "Behavior Tree")]
public sealed class BehaviorTreeNode : NodeBase<BehaviorTreeNodeProperties>, IBehaviorTreeNode
{
    public override int MaxInputs => 2;
    
    public override int MaxOutputs => 2;
}
