using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LorraLia.BehaviorTree.Nodes.ControlFlow;

/// <summary>
/// Settings of a tree entry.
/// </summary>
public sealed record BehaviorTreeNodeProperties : BTControlFlowNodePropertiesBase
{
    public bool IsShared { get; set; }

    public override int Version { get; set; } = 1;
}

public sealed partial class BehaviorTreeNode
{
    protected override void VisitLoad(BehaviorTreeNodeProperties source)
    {
        base.VisitLoad(source);
        IsShared = source.IsShared;
    }

    protected override void VisitSave(BehaviorTreeNodeProperties target)
    {
        base.VisitSave(target);
        target.IsShared = IsShared;
    }

    /// <summary>
    /// Ticks the tree's first node and reports its status; an empty tree is Idle.
    /// </summary>
    protected override Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var first = ChildrenAsList.Items.FirstOrDefault();
        return first == null ? Task.FromResult(NodeStatus.Idle) : first.Tick(cancellationToken);
    }
}

public sealed partial class IfThenElseNode
{
    /// <summary>
    /// Ticks the condition (the first child); while it runs, so does this node. When it succeeds
    /// the Then branch (second child) is ticked, otherwise the Else branch (third child); a missing
    /// branch leaves the walk with the condition's result.
    /// </summary>
    protected override async Task<(IBTNode node, NodeStatus status)> TickChildrenInternal(
        ArraySegment<IBTNode> children,
        CancellationToken cancellationToken)
    {
        var condition = children.Count > 0 ? children[0] : null;
        if (condition == null)
        {
            return (null, NodeStatus.Idle);
        }

        var conditionStatus = await condition.Tick(cancellationToken);
        if (conditionStatus == NodeStatus.Running || cancellationToken.IsCancellationRequested)
        {
            return (condition, conditionStatus);
        }

        var branch = conditionStatus == NodeStatus.Success
            ? children.Count > 1 ? children[1] : null
            : children.Count > 2 ? children[2] : null;
        if (branch == null)
        {
            return (null, conditionStatus == NodeStatus.Success ? NodeStatus.Idle : conditionStatus);
        }

        return (branch, await branch.Tick(cancellationToken));
    }
}

public sealed partial class SubTreeNode
{
    protected override void VisitLoad(SubTreeNodeProperties source)
    {
        base.VisitLoad(source);
        SubTreeId = source.SubTreeId;
    }

    protected override void VisitSave(SubTreeNodeProperties target)
    {
        base.VisitSave(target);
        target.SubTreeId = SubTreeId;
    }

    /// <summary>
    /// Ticks the embedded tree. A missing tree counts as Success, so an empty reference never blocks
    /// the parent; a result other than Success or Failure is reported as Idle.
    /// </summary>
    protected override async Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var subTree = SubTree;
        if (subTree == null)
        {
            return NodeStatus.Success;
        }

        var result = await subTree.Tick(cancellationToken);
        return result is NodeStatus.Success or NodeStatus.Failure ? result : NodeStatus.Idle;
    }
}
