using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

/// <summary>
/// A standalone tree entry. IsShared marks a tree that may be used outside its own graph.
/// </summary>
[AuraEntity(Name = "Behavior Tree", Category = "Behavior Tree")] 
public sealed partial class BehaviorTreeNode : NodeBase<BehaviorTreeNodeProperties>, IBehaviorTreeNode
{
    [AuraProperty] 
    public bool IsShared { get; set; }

    /// <summary>
    /// Zero inputs make this node a tree's entry point, with one output to its first child.
    /// </summary>
    public override int MaxInputs => 0;
    public override int MaxOutputs => 1;
}
