using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Macro;

/// <summary>
/// Ends the macro block it runs in: its tick reports Failure, which stops the block's sequence.
/// </summary>
[AuraEntity(Name = "Break", Category = "Macro")]
public sealed class MacroBreakNode : ActionNode<MacroBreakNodeProperties>
{
    protected override Task<NodeStatus> TickAction(CancellationToken cancellationToken) => Task.FromResult(NodeStatus.Failure);
}
