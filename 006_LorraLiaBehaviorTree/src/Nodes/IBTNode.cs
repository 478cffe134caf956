/*
 * Defines a behavior tree node that can be serialized and renamed, with editor state, a parent and
 * children, shared blackboard and session references, and an async Tick. Nodes link through Parent
 * and Children, and Root gives the top of the chain. Flattened caches give lookup over all
 * descendants by node id or by string. Tick returns a NodeStatus and takes a CancellationToken,
 * while Cancel, Reset and ResetStatus change run state from outside.
 */
using System;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.Shared;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes;

public interface IBTNode : IBehaviorTreeSerializable, ICanSetName
{
    Vector2 Position { get; set; }

    /// <summary>
    /// Gives the direct children as an observable cache keyed by BTNodeId.
    /// </summary>
    IObservableCache<IBTNode, BTNodeId> Children { get; }
        
    /// <summary>
    /// Gives the same children as an observable list.
    /// </summary>
    IObservableList<IBTNode> ChildrenAsList { get; }

    /// <summary>
    /// Gives all descendants, not only direct children, keyed by BTNodeId.
    /// </summary>
    IObservableCache<IBTNode, BTNodeId> FlattenChildren { get; }

    /// <summary>
    /// Gives the flattened descendants keyed by a string id instead.
    /// </summary>
    IObservableCache<IBTNode, string> FlattenChildrenById { get; }

    NodeStatus? Status { get; }

    DateTime? LastTickTimestamp { get; }

    TimeSpan? LastTickDuration { get; }

    int Depth { get; }

    bool IsEnabled { get; set; }

    bool IsSelected { get; set; }

    bool IsRemoving { get; set; }

    bool IsFrozen { get; }
        
    AnnotatedBoolean IsFrozenState { get;  }

    bool IsBusy { get; }

    bool IsReady { get; }

    bool CanRemove { get; }

    bool IsParentChanging { get; }

    string ShortDescription { get; }

    BTNodeId NodeId { get; }
        
    /// <summary>
    /// MaxInputs and MaxOutputs set how many links the node accepts on each side.
    /// </summary>
    int MaxInputs { get; }
        
    int MaxOutputs { get; }
        
    BTAutoSizeMode AutoSize { get; }

    IBTNode? Parent { get; set; }
    
    IBTNode Root { get; }

    IBehaviorTreeBlackboard? Blackboard { get; set; }
    
    IBehaviorTreeSession? Session { get; set; }

    /// <summary>
    /// Freezes the node for the given reason and returns an IDisposable tied to that freeze.
    /// </summary>
    IDisposable Freeze(string reason);
        
    void ResetStatus();
        
    void Remove();
        
    void Reset();
        
    void Cancel();
        
    bool CanBecomeParent();
        
    /// <summary>
    /// Checks whether the node can take otherNode as a child, before a parent change is made.
    /// </summary>
    bool CanBecomeParentOf(IBTNode otherNode);
        
    /// <summary>
    /// Runs one tick asynchronously and ends with the node's resulting NodeStatus.
    /// </summary>
    Task<NodeStatus> Tick(CancellationToken cancellationToken);
}
