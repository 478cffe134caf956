/*
 * Control flow node for if-then-else branching that allows up to three outputs.
 */
using LorraLia.BehaviorTree.Contracts;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "IfThenElse")]
public sealed class IfThenElseNode : NodeBase<IfThenElseNodeProperties>, IControlFlowNode
{
    public override int MaxOutputs => 3;

    /// <summary>
    /// Adds nothing beyond the base reset.
    /// </summary>
    public override void Reset()
    {
        base.Reset();
    }
}
