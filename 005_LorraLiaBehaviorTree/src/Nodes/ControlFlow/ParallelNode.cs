using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.Shared;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

[AuraEntity(Name = "Parallel", Category = "Behavior Tree")]
public class ParallelNode : ControlFlowNode<ParallelNodeProperties>
{
    /// <summary>
    /// Saved under the class name, so renaming the class changes the stored element.
    /// </summary>
    public override string XmlName => nameof(ParallelNode);

    /// <summary>
    /// Ticks all children at once; the first failed child (in order) ends the pass with Failure,
    /// otherwise the first running one with Running; when all succeed the result is Idle.
    /// </summary>
    protected override async Task<(IBTNode node, NodeStatus status)> TickChildrenInternal(ArraySegment<IBTNode> children, CancellationToken cancellationToken)
    {
        var statuses = await Task.WhenAll(children.Select(x => x.Tick(cancellationToken)));
        var failed = Array.IndexOf(statuses, NodeStatus.Failure);
        if (failed >= 0)
        {
            return (children[failed], NodeStatus.Failure);
        }

        var running = Array.IndexOf(statuses, NodeStatus.Running);
        return running >= 0 ? (children[running], NodeStatus.Running) : (null, NodeStatus.Idle);
    }
}

public sealed record ParallelNodeProperties : BTControlFlowNodePropertiesBase
{
    public override int Version { get; set; }
}
