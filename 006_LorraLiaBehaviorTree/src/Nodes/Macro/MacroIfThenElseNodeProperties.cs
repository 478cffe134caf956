/*
 * Macro if-then-else settings, built as an action node with only an overridden Version.
 */
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes.Macro;

public sealed record MacroIfThenElseNodeProperties : BTActionNodePropertiesBase
{
    public override int Version { get; set; }
}
