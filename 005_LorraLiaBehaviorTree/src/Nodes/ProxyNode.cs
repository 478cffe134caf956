/*
 * Implements INode by forwarding every member to Node: each property reads the wrapped node's
 * value, and writes it where there is a setter, and each method calls the same method on the
 * wrapped node. The proxy keeps no state of its own. Name, position, selection, enablement,
 * parent, blackboard and session set through the proxy therefore change the wrapped node, and
 * status, tick timing and children are that node's.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.UI;
using ReactiveUI;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using LorraLia.Shared.State;
using LorraLia.Shared.State.ActionHistoryStorage;

namespace LorraLia.BehaviorTree.Nodes;

public sealed partial class ProxyNode : ProxyAuraModel, INode
{
    public string Name
    {
        get => Node.Name;
        set => Node.Name = value;
    }

    public Vector2 Position
    {
        get => Node.Position;
        set => Node.Position = value;
    }

    /// <summary>
    /// These caches and the list are the wrapped node's own objects, returned by reference, so
    /// subscribers observe its children directly.
    /// </summary>
    public IObservableCache<IBTNode, BTNodeId> Children => Node.Children;

    public IObservableList<IBTNode> ChildrenAsList => Node.ChildrenAsList;

    public IObservableCache<IBTNode, BTNodeId> FlattenChildren => Node.FlattenChildren;

    public IObservableCache<IBTNode, string> FlattenChildrenById => Node.FlattenChildrenById;

    public NodeStatus? Status => Node.Status;

    public DateTime? LastTickTimestamp => Node.LastTickTimestamp;

    public TimeSpan? LastTickDuration => Node.LastTickDuration;

    public int Depth => Node.Depth;

    public bool IsEnabled
    {
        get => Node.IsEnabled;
        set => Node.IsEnabled = value;
    }

    public bool IsSelected
    {
        get => Node.IsSelected;
        set => Node.IsSelected = value;
    }

    public bool IsRemoving
    {
        get => Node.IsRemoving;
        set => Node.IsRemoving = value;
    }

    public bool IsFrozen => Node.IsFrozen;

    public AnnotatedBoolean IsFrozenState => Node.IsFrozenState;

    public bool IsBusy => Node.IsBusy;

    public bool IsReady => Node.IsReady;

    public bool CanRemove => Node.CanRemove;

    public bool IsParentChanging => Node.IsParentChanging;

    public string ShortDescription => Node.ShortDescription;

    public BTNodeId NodeId => Node.NodeId;

    public int MaxInputs => Node.MaxInputs;

    public int MaxOutputs => Node.MaxOutputs;

    public BTAutoSizeMode AutoSize => Node.AutoSize;

    /// <summary>
    /// Assigning Parent here reparents the wrapped node.
    /// </summary>
    public IBTNode Parent
    {
        get => Node.Parent;
        set => Node.Parent = value;
    }

    public IBTNode Root => Node.Root;

    public IBehaviorTreeBlackboard Blackboard
    {
        get => Node.Blackboard;
        set => Node.Blackboard = value;
    }

    public IBehaviorTreeSession Session
    {
        get => Node.Session;
        set => Node.Session = value;
    }

    /// <summary>
    /// The wrapped node does the cloning, so the result comes from that node rather than from this
    /// proxy.
    /// </summary>
    public IAuraProperties Clone()
    {
        return Node.Clone();
    }

    /// <summary>
    /// Children are added under the wrapped node; the proxy adds none of its own.
    /// </summary>
    public TNode AddChild<TNode>(IBTNodeProperties nodeProperties) where TNode : INode
    {
        return Node.AddChild<TNode>(nodeProperties);
    }

    public IBTNodeProperties CloneProperties(bool includeChildren = false)
    {
        return Node.CloneProperties(includeChildren);
    }

    public void Cancel()
    {
        Node.Cancel();
    }

    public bool CanBecomeParent()
    {
        return Node.CanBecomeParent();
    }

    public bool CanBecomeParentOf(IBTNode otherNode)
    {
        return Node.CanBecomeParentOf(otherNode);
    }

    /// <summary>
    /// Ticking runs the wrapped node's tick, so the status and timing read above belong to that
    /// node's runs.
    /// </summary>
    public Task<NodeStatus> Tick(CancellationToken cancellationToken)
    {
        return Node.Tick(cancellationToken);
    }

    /// <summary>
    /// The disposable comes straight from the wrapped node, and the freeze it stands for applies to
    /// that node.
    /// </summary>
    public IDisposable Freeze(string reason)
    {
        return Node.Freeze(reason);
    }

    /// <summary>
    /// ResetStatus, Remove and Reset all act on the wrapped node, because the proxy has no state of
    /// its own to reset or remove.
    /// </summary>
    public void ResetStatus()
    {
        Node.ResetStatus();
    }

    public void Remove()
    {
        Node.Remove();
    }

    public void Reset()
    {
        Node.Reset();
    }
}
