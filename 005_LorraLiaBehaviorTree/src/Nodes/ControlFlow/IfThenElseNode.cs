using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "IfThenElse", Category = "Behavior Tree")] 
public sealed partial class IfThenElseNode : ControlFlowNode<IfThenElseNodeProperties>
{
    /// <summary>
    /// Two outputs hold the Then and Else branches. ConditionNode is exposed separately.
    /// </summary>
    public override int MaxOutputs => 2;
    
    public IBTNode ConditionNode => ChildrenAsList.Items.ElementAtOrDefault(0);
    
    public IBTNode ThenNode => ChildrenAsList.Items.ElementAtOrDefault(1);
    
    public IBTNode ElseNode => ChildrenAsList.Items.ElementAtOrDefault(2);
}
