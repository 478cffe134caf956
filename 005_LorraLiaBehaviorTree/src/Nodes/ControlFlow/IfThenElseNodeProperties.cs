/*
 * Properties record for the if-then-else node, setting its Version to 3.
 */
using TordaLor.Native;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

public sealed record IfThenElseNodeProperties : BTControlFlowNodePropertiesBase
{
    public override int Version { get; set; } = 3;
}
