/*
 * Macro break node settings, built as an action node with only an overridden Version.
 */
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes.Macro;

public sealed record MacroBreakNodeProperties : BTActionNodePropertiesBase
{
    public override int Version { get; set; }
}
