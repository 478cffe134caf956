/*
 * If-then-else control-flow node settings, adding nothing beyond an overridden Version.
 */
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes;

public sealed record IfThenElseNodeProperties : BTControlFlowNodePropertiesBase
{
    public override int Version { get; set; }
}
