/*
 * Control-flow node named "IfThenElse" that allows up to three outputs.
 */
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "IfThenElse")]
public sealed class IfThenElseNode : NodeBase<IfThenElseNodeProperties>, IControlFlowNode
{
    public override int MaxOutputs => 3;
    
    /// <summary>
    /// The body is empty and does not call the base Reset.
    /// </summary>
    public override void Reset()
    {
        
    }
}
