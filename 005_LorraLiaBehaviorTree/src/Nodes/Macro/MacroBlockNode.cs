/*
 * Declares the "Block" macro node, which adds only a settable BlockName string.
 */
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Macro;

[AuraEntity(Name = "Block", Category = "Macro")]
public partial class MacroBlockNode : MacroNode<MacroBlockNodeProperties>
{
    public string BlockName { get; set; }
}
