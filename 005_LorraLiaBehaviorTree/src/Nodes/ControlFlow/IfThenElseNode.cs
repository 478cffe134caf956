using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "IfThenElse", Category = "Behavior Tree")] 
public sealed class IfThenElseNode : ControlFlowNode<IfThenElseNodeProperties>
{
    /// <summary>
    /// Two outputs hold the Then and Else branches. ConditionNode is exposed separately.
    /// </summary>
    public override int MaxOutputs => 2;
    
    public IBTNode ConditionNode { get; }
    
    public IBTNode ThenNode { get; }
    
    public IBTNode ElseNode { get; }
}
