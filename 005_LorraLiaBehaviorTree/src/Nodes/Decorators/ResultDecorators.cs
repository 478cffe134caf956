using System.Threading;
using System.Threading.Tasks;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

/// <summary>
/// Reports Failure for a child's Success and Success for its Failure; other results pass through.
/// </summary>
[AuraEntity(Name = "Inverter", Category = "Behavior Tree")]
public sealed class InverterNode : DecoratorNode<InverterNodeProperties>
{
    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var result = await TickChild(cancellationToken);
        return result switch
        {
            NodeStatus.Success => NodeStatus.Failure,
            NodeStatus.Failure => NodeStatus.Success,
            _ => result
        };
    }
}

public sealed record InverterNodeProperties : BTDecoratorNodePropertiesBase
{
    public override int Version { get; set; } = 1;
}

/// <summary>
/// Reports Success for a child's Failure; other results pass through.
/// </summary>
[AuraEntity(Name = "Force Success", Category = "Behavior Tree")]
public sealed class ForceSuccessNode : DecoratorNode<ForceSuccessNodeProperties>
{
    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var result = await TickChild(cancellationToken);
        return result == NodeStatus.Failure ? NodeStatus.Success : result;
    }
}

public sealed record ForceSuccessNodeProperties : BTDecoratorNodePropertiesBase
{
    public override int Version { get; set; } = 1;
}

public sealed record ForceFailureNodeProperties : BTDecoratorNodePropertiesBase
{
    public override int Version { get; set; } = 1;
}

/// <summary>
/// Ticks the child until it succeeds: while it fails the node keeps Running, so the child is tried
/// again on the next tick.
/// </summary>
[AuraEntity(Name = "Until Success", Category = "Behavior Tree")]
public sealed class UntilSuccessNode : DecoratorNode<UntilSuccessNodeProperties>
{
    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var result = await TickChild(cancellationToken);
        if (result != NodeStatus.Failure)
        {
            return result;
        }

        GetChildOrThrow().Reset();
        return NodeStatus.Running;
    }
}

public sealed record UntilSuccessNodeProperties : BTDecoratorNodePropertiesBase
{
    public override int Version { get; set; } = 1;
}

/// <summary>
/// Ticks the child RepeatCount times in a row while it succeeds; a failure ends the run with
/// Failure and a running child leaves the node Running.
/// </summary>
[AuraEntity(Name = "Repeat", Category = "Behavior Tree")]
public sealed class RepeatNode : DecoratorNode<RepeatNodeProperties>
{
    [AuraProperty]
    public int RepeatCount { get; set; } = 1;

    protected override void VisitLoad(RepeatNodeProperties source)
    {
        base.VisitLoad(source);
        RepeatCount = source.RepeatCount;
    }

    protected override void VisitSave(RepeatNodeProperties target)
    {
        base.VisitSave(target);
        target.RepeatCount = RepeatCount;
    }

    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var child = GetChildOrThrow();
        for (var cycle = 0; cycle < RepeatCount; cycle++)
        {
            var result = await child.Tick(cancellationToken);
            if (result != NodeStatus.Success)
            {
                return result;
            }

            child.Reset();
        }

        return NodeStatus.Success;
    }
}

public sealed record RepeatNodeProperties : BTDecoratorNodePropertiesBase
{
    public int RepeatCount { get; set; } = 1;

    public override int Version { get; set; } = 1;
}

public sealed record InterrupterNodeProperties : BTDecoratorNodePropertiesBase
{
    public override int Version { get; set; } = 1;
}
