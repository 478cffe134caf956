using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Macro;

[AuraEntity(Name = "IfThenElse", Category = "Macro")]
public sealed class MacroIfThenElseNode : ActionNode<MacroIfThenElseNodeProperties>
{
    /// <summary>
    /// One output slot for each branch: Then and Else.
    /// </summary>
    public override int MaxOutputs => 2;
    
    public MacroBlockNode ConditionNode { get; }
    
    public MacroBlockNode ThenNode { get; }
    
    public MacroBlockNode ElseNode { get; }
    
    /// <summary>
    /// Returning false keeps this macro node from taking child links through the parent mechanism.
    /// </summary>
    public override bool CanBecomeParent()
    {
        return false;
    }
}
