/*
 * Defines the runtime contract for a behavior tree node. A node is a reactive, disposable object
 * with a place in the tree: a parent, a root and children keyed by node id. It also shares a
 * blackboard, reports tick timing and status, adds children from property sets and clones its own
 * properties.
 */
using DynamicData;
using LorraLia.BehaviorTree.Scaffolding;
using TordaLor.Modularity;
using System;
using System.Threading;
using System.Threading.Tasks;
namespace LorraLia.BehaviorTree.Nodes;

public interface INode : IBTNode, IBehaviorTreeSerializable, LorraLia.Shared.ICanSetName, LorraLia.Shared.IHasName, LorraLia.Shared.IHasId, LorraLia.Shared.IHasTypedId<string>, IHasErrors, TordaLor.Scaffolding.IDisposableReactiveObject, IDisposable, System.ComponentModel.INotifyPropertyChanged, IHasError, IHasErrorProvider
{
    System.Numerics.Vector2 Position { get; set; }
    /// <summary>
    /// Each NodeId maps to at most one child in this cache.
    /// </summary>
    IObservableCache<INode, BehaviorTreeNodeId> Children { get; }
    IObservableList<INode> ChildrenAsList { get; }
    NodeStatus? Status { get; }
    DateTime? LastTickTimestamp { get; }
    TimeSpan? LastTickDuration { get; }
    bool IsEnabled { get; set; }
    bool IsBusy { get; }
    bool IsReady { get; }
    string ShortDescription { get; }
    BehaviorTreeNodeId NodeId { get; }
    int MaxInputs { get; }
    int MaxOutputs { get; }
    INode Parent { get; set; }
    INode Root { get; }
    IBehaviorTreeBlackboard Blackboard { get; set; }

    void ResetStatus();

    void Remove();

    Task<NodeStatus> Tick(CancellationToken cancellationToken);

    void Reset();

    TNode AddChild<TNode>(IBTNodeProperties nodeProperties) where TNode : INode;

    IBTNodeProperties CloneProperties(bool includeChildren = false);
}
