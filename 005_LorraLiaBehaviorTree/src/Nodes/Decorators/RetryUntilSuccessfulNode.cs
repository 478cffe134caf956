using System;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes.Decorators;

[AuraEntity(Name = "Retry Until Successful", Category = "Behavior Tree")]
public class RetryUntilSuccessfulNode : DecoratorNode<RetryUntilSuccessfulNodeProperties>
{
    /// <summary>
    /// Upper bound on attempts kept as plain state; nothing here checks it for zero or negative
    /// values.
    /// </summary>
    public int MaxAttempts { get; set; }

    /// <summary>
    /// XmlName must stay equal to the class name, since it is the element name used when trees are
    /// saved.
    /// </summary>
    public override string XmlName => nameof(RetryUntilSuccessfulNode);

    /// <summary>
    /// Ticks the child again after each failure, up to MaxAttempts ticks in all; any other result
    /// ends the tick with that result. When every attempt fails the result is Failure.
    /// </summary>
    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var child = GetChildOrThrow();
        for (var attempt = 0; attempt < MaxAttempts; attempt++)
        {
            var status = await child.Tick(cancellationToken);
            if (status != NodeStatus.Failure)
            {
                return status;
            }

            child.Reset();
        }

        return NodeStatus.Failure;
    }
}

public sealed record RetryUntilSuccessfulNodeProperties : BTDecoratorNodePropertiesBase
{
    /// <summary>
    /// Version is stored with the properties so saved data can be told apart by format.
    /// </summary>
    public override int Version { get; set; }
}
