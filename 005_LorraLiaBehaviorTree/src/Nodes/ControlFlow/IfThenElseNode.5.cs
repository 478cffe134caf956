/*
 * IfThenElse control-flow node that overrides only the output limit, allowing up to two branches,
 * and resets through the base implementation.
 */
using TordaLor.Bindings;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "IfThenElse")]
public sealed class IfThenElseNode : NodeBase<IfThenElseNodeProperties>, IControlFlowNode
{
    public override int MaxOutputs => 2;
    
    /// <summary>
    /// Reset adds nothing beyond the base reset.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
    }

}
