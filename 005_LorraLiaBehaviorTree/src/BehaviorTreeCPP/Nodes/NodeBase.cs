/*
 * Generic base for behavior tree nodes: Tick wraps the subclass's TickInternal and records Status,
 * Error, LastTickTimestamp and IsBusy around each call. Each tick gets a token linked to the
 * caller's token that also cancels after one second. Cancellation maps to Failure with no error.
 * Any other exception is logged, stored in Error and also maps to Failure. Children live in an
 * observable cache keyed by NodeId, exposed both as a cache and as a list. Saving and loading copy
 * only Name between the node and its properties object T.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Xml.Serialization;
using DynamicData;
using DynamicData.Alias;
using DynamicData.Binding;
using Newtonsoft.Json;
using TordaLor;
using TordaLor.Modularity;
using TordaLor.Scaffolding;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;

namespace LorraLia.BehaviorTree.BehaviorTreeCPP.Nodes;

public abstract class NodeBase<T> : AuraObjectBase<T>, INodeBase
    where T : class, INodeProperties, new()
{
    /// <summary>
    /// Keyed by each child's NodeId, so the cache holds at most one child per id.
    /// </summary>
    private readonly SourceCache<INodeBase, BehaviorTreeNodeId> childrenSource = new(x => x.NodeId);

    [JsonIgnore]
    public abstract string XmlName { get; }

    protected abstract NodeStatus TickInternal(CancellationToken cancellationToken);

    public Vector2 Position
    {
        get;
        set;
    }

    [JsonIgnore]
    public IObservableCache<INodeBase, BehaviorTreeNodeId> Children => childrenSource;
    [JsonIgnore]
    public IObservableListEx<INodeBase> ChildrenAsList => childrenSource.AsObservableList();

    /// <summary>
    /// Null until the first Tick ends, and again after ResetStatus.
    /// </summary>
    public NodeStatus? Status { get; private set; }

    public DateTime? LastTickTimestamp { get; private set; }

    public bool IsEnabled { get; set; }

    [JsonIgnore]
    public bool IsBusy { get; private set; }

    [JsonIgnore]
    public string ShortDescription { get; protected set; }

    [JsonIgnore]
    public Exception Error { get; private set; }

    public void ResetStatus()
    {
        Status = null;
        IsBusy = false;
        Error = null;
    }

    [JsonIgnore]
    public bool IsReferenceNode { get; protected init; }

    public string Name { get; set; }

    /// <summary>
    /// A new id is made for each instance and is not written to JSON, so a loaded node gets a fresh
    /// one.
    /// </summary>
    [JsonIgnore]
    public BehaviorTreeNodeId NodeId { get; } = BehaviorTreeNodeId.New();

    [JsonIgnore]
    public INodeBase Parent { get; set; }
    [JsonIgnore]
    public INodeBase Root => Parent == null || ReferenceEquals(Parent, this) ? this : Parent.Root;

    [JsonIgnore]
    public BehaviorTreeBlackboard Blackboard { get; set; }

    public NodeStatus Tick(CancellationToken cancellationToken)
    {
        // Cleared in the finally block, so IsBusy is false again however the tick ends.
        IsBusy = true;
        try
        {
            using var childCancellationSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            // Cancellation is cooperative, so this cuts a long tick short only if TickInternal
            // observes the token.
            childCancellationSource.CancelAfter(TimeSpan.FromMilliseconds(1000));
            var result = TickInternal(childCancellationSource.Token);
            Status = result;
            Error = null;
            return result;
        }
        catch (OperationCanceledException)
        {
            // Caller cancellation and the 1000 ms timeout both report Failure and clear any
            // earlier error.
            Error = null;
            var result = NodeStatus.Failure;
            Status = result;
            return result;
        }
        catch (Exception e)
        {
            // The exception stays in Error until a later successful tick, a cancellation or
            // ResetStatus clears it.
            Log.Warn($"Failed to tick NodeId: {NodeId}, node: {this}, error: {e.Message}");
            Error = e;
            var result = NodeStatus.Failure;
            Status = result;
            return result;
        }
        finally
        {
            // Local time, set on every path, including failures.
            LastTickTimestamp = DateTime.Now;
            IsBusy = false;
        }
    }

    protected virtual string ToXmlName()
    {
        return XmlName;
    }

    public virtual void Reset()
    {
        // no-op
    }
    
    /// <summary>
    /// Only Name is copied into the properties object.
    /// </summary>
    protected override void VisitSave(T target)
    {
        target.Name = Name;
    }

    protected override void VisitLoad(T source)
    {
        Name = source.Name;
    }

    protected override void FormatToString(ToStringBuilder builder)
    {
        // The text form of a node is its shortened NodeId.
        builder.Append(NodeId.ToShortenedString());
    }
}
