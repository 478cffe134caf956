using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.BehaviorTree.Nodes.Macro;

/// <summary>
/// The part of a macro If/Then/Else that a block holds.
/// </summary>
public enum MacroBlockKind
{
    Condition,
    Then,
    Else
}

public partial class MacroBlockNode
{
    public MacroBlockKind Kind { get; set; }
}

public sealed partial class MacroIfThenElseNode
{
    /// <summary>
    /// Runs the condition block to its end; its Success selects the Then block, anything else the
    /// Else block, which then runs to its end. Fails without a condition block.
    /// </summary>
    protected override async Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        var condition = ConditionNode;
        if (condition == null)
        {
            return NodeStatus.Failure;
        }

        var conditionStatus = await RunBlock(condition, cancellationToken);
        var branch = conditionStatus == NodeStatus.Success ? ThenNode : ElseNode;
        return branch == null ? conditionStatus : await RunBlock(branch, cancellationToken);
    }

    private static async Task<NodeStatus> RunBlock(IBTNode block, CancellationToken cancellationToken)
    {
        NodeStatus status;
        do
        {
            cancellationToken.ThrowIfCancellationRequested();
            status = await block.Tick(cancellationToken);
        } while (status == NodeStatus.Running);

        return status;
    }
}

public sealed partial class MacroReturnNode
{
    /// <summary>
    /// The status the macro ends with when it reaches this node.
    /// </summary>
    public NodeStatus ReturnStatus { get; set; } = NodeStatus.Success;

    protected override void VisitLoad(MacroReturnNodeProperties source)
    {
        base.VisitLoad(source);
        ReturnStatus = source.Status;
    }

    protected override void VisitSave(MacroReturnNodeProperties target)
    {
        base.VisitSave(target);
        target.Status = ReturnStatus;
    }

    protected override Task<NodeStatus> TickAction(CancellationToken cancellationToken)
    {
        return Task.FromResult(cancellationToken.IsCancellationRequested ? CancellationStatus : ReturnStatus);
    }
}

public partial class MacroWaitNode
{
    /// <summary>
    /// Draws the wait and sleeps until it has passed.
    /// </summary>
    private NodeStatus DoWait()
    {
        CurrentWaitDuration = WaitDuration.GenerateRandomValue();
        var timeLeft = GetWaitTimeLeft();
        if (timeLeft > TimeSpan.Zero)
        {
            Thread.Sleep(timeLeft);
        }

        StartTimestamp = null;
        return NodeStatus.Success;
    }
}
