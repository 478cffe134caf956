using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Macro;

[AuraEntity(Name = "Return", Category = "Macro")]
public sealed class MacroReturnNode : ActionNode<MacroReturnNodeProperties>
{
    /// <summary>
    /// The status reported when this return cancels execution.
    /// </summary>
    public NodeStatus CancellationStatus { get; set; }
}
