/*
 * Macro block node settings, adding nothing beyond an overridden Version.
 */
using TordaLor.Modularity;

namespace LorraLia.BehaviorTree.Nodes.Macro;

public sealed record MacroBlockNodeProperties : BTMacroNodePropertiesBase
{
    public override int Version { get; set; }
}
