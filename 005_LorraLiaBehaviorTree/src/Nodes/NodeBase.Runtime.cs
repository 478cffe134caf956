using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using ReactiveUI;
using LorraLia.Shared;
using TordaLor.Modularity;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Nodes;

/// <summary>
/// A node whose children come from ChildrenSource.
/// </summary>
internal interface IBTNodeContainer
{
    ISourceCache<INode, string> ChildrenSource { get; }
}

public abstract partial class NodeBase<T> : IBTNodeContainer
{
    private readonly object frozenGate = new();
    private int frozenCount;
    private CancellationTokenSource tickCancellation;
    private PoeConfigMetadata<IAuraProperties>[] unknownChildren = Array.Empty<PoeConfigMetadata<IAuraProperties>>();

    /// <summary>
    /// Children are kept in ChildrenSource by their id; a node added there gets this node as its
    /// Parent, and loses it again when removed (removals first, so a child removed and added again in one edit
    /// keeps it). Children follow this node's context (that of the tree) and
    /// blackboard (the root's).
    /// </summary>
    protected NodeBase()
    {
        ChildrenSource = new SourceCache<INode, string>(x => x.Id);
        ChildrenSource.Connect()
            .OnItemRemoved(x =>
            {
                if (ReferenceEquals(x.Parent, this))
                {
                    x.Parent = null;
                }
            })
            .OnItemAdded(x =>
            {
                x.Parent = this;
                x.Context = Context;
                x.Blackboard = Blackboard;
            })
            .Subscribe()
            .AddTo(Anchors);

        Children = ChildrenSource.Connect()
            .Transform(x => (IBTNode) x)
            .ChangeKey(x => x.NodeId)
            .AsObservableCache()
            .AddTo(Anchors);
        ChildrenAsList = Children.Connect()
            .RemoveKey()
            .AsObservableList()
            .AddTo(Anchors);
        ChildrenById = ChildrenSource.Connect()
            .Transform(x => (IAuraObject) x)
            .AsObservableCache()
            .AddTo(Anchors);
        FlattenChildren = Children.Connect()
            .Or(Children.Connect().MergeManyChangeSets(x => x.FlattenChildren.Connect()))
            .AsObservableCache()
            .AddTo(Anchors);
        FlattenChildrenById = FlattenChildren.Connect()
            .ChangeKey(x => x is IHasId hasId ? hasId.Id : x.NodeId.ToString())
            .AsObservableCache()
            .AddTo(Anchors);
        this.WhenAnyValue(x => x.Context, x => x.Blackboard).Subscribe(x => ChildrenSource.Items.ForEach(y =>
        {
            y.Context = x.Item1;
            y.Blackboard = x.Item2;
        })).AddTo(Anchors);
        NodeId = new BTNodeId(Guid.NewGuid().ToString());
        // Adding or removing a child, and a change saved inside one, change this node's saved properties.
        RaisePropertiesWhen(ChildrenSource.Connect());
        RaisePropertiesWhen(ChildrenSource.Connect().MergeMany(x => x.PropertiesChanges));
    }

    /// <summary>
    /// Loads the stored settings and builds the children from their metadata through the node factory; metadata of
    /// kinds this program does not know is kept and saved again.
    /// </summary>
    protected override void VisitLoad(T source)
    {
        base.VisitLoad(source);
        Name = source.Name;
        Position = source.Position;
        IsEnabled = source.IsEnabled;
        var unknown = new List<PoeConfigMetadata<IAuraProperties>>();
        var children = new List<INode>();
        foreach (var item in source.Children ?? Array.Empty<PoeConfigMetadata<IAuraProperties>>())
        {
            if (item?.Value == null || !NodeFactory.CanCreateModel(item.Value))
            {
                Log.Warn($"Unknown node kind {item?.TypeName} ({item?.AssemblyName}) in {this}, it is kept as it is");
                unknown.Add(item);
                continue;
            }

            children.Add(NodeFactory.Create<INode>(null, item));
        }

        unknownChildren = unknown.ToArray();
        ChildrenSource.Edit(x =>
        {
            var previous = x.Items.ToArray();
            x.Clear();
            x.AddOrUpdate(children);
            previous.ForEach(y => y.Dispose());
        });
    }

    protected override void VisitSave(T target)
    {
        base.VisitSave(target);
        target.Name = Name;
        target.Position = Position;
        target.IsEnabled = IsEnabled;
        target.Children = ChildrenAsList.Items.OfType<INode>().Select(x => new PoeConfigMetadata<IAuraProperties>(x.Properties)).Concat(unknownChildren).ToList();
    }

    /// <summary>
    /// The element name the node is saved under: the class name unless a node sets its own.
    /// </summary>
    public virtual string XmlName => GetType().Name;

    /// <summary>
    /// Runs one step: the node is Running (and busy) while TickInternal works, then holds its
    /// result. A cancelled tick ends as Failure; so does a tick that throws, after the error is
    /// logged.
    /// </summary>
    public async Task<NodeStatus> Tick(CancellationToken cancellationToken)
    {
        using var cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        tickCancellation = cancellation;
        var startedAt = Stopwatch.GetTimestamp();
        IsBusy = true;
        Status = NodeStatus.Running;
        try
        {
            var result = await TickInternal(cancellation.Token).ConfigureAwait(false);
            Status = result;
            return result;
        }
        catch (OperationCanceledException)
        {
            Status = NodeStatus.Failure;
            return NodeStatus.Failure;
        }
        catch (Exception e)
        {
            Log.Warn($"Failed to tick node {NodeId} ({this}): {e.Message}", e);
            Status = NodeStatus.Failure;
            return NodeStatus.Failure;
        }
        finally
        {
            tickCancellation = null;
            LastTickTimestamp = DateTime.Now;
            LastTickDuration = Stopwatch.GetElapsedTime(startedAt);
            IsBusy = false;
        }
    }

    /// <summary>
    /// Cancels the tick in progress, if any.
    /// </summary>
    public void Cancel()
    {
        tickCancellation?.Cancel();
    }

    public void ResetStatus()
    {
        Status = null;
    }

    /// <summary>
    /// Freezes the node until every returned handle is disposed; the state carries the latest
    /// reason.
    /// </summary>
    public IDisposable Freeze(string reason)
    {
        lock (frozenGate)
        {
            frozenCount++;
            IsFrozenState = new AnnotatedBoolean(true, reason);
        }

        return Disposable.Create(() =>
        {
            lock (frozenGate)
            {
                frozenCount--;
                if (frozenCount == 0)
                {
                    IsFrozenState = new AnnotatedBoolean(false);
                }
            }
        });
    }

    /// <summary>
    /// Takes the node out of its parent's children.
    /// </summary>
    public void Remove()
    {
        IsRemoving = true;
        if (Parent is IBTNodeContainer container)
        {
            container.ChildrenSource.Remove(this);
        }
    }

    /// <summary>
    /// A node can have children when it has outputs.
    /// </summary>
    public virtual bool CanBecomeParent()
    {
        return MaxOutputs > 0;
    }

    /// <summary>
    /// The other node may become a child when this node has a free output and the other node is
    /// neither this node nor one of its ancestors.
    /// </summary>
    public virtual bool CanBecomeParentOf(IBTNode otherNode)
    {
        if (otherNode == null || ReferenceEquals(otherNode, this) || !CanBecomeParent() || Children.Count >= MaxOutputs)
        {
            return false;
        }

        for (var ancestor = Parent; ancestor != null; ancestor = ancestor.Parent)
        {
            if (ReferenceEquals(ancestor, otherNode))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Creates a node from the properties and adds it to this node's children.
    /// </summary>
    public TNode AddChild<TNode>(IBTNodeProperties nodeProperties) where TNode : INode
    {
        var node = (TNode) (object) NodeFactory.Create<IAuraObject>(nodeProperties);
        ChildrenSource.AddOrUpdate(node);
        return node;
    }

    /// <summary>
    /// The node's properties; with includeChildren the children's properties, with theirs, are
    /// stored in Children (as VisitSave stores them), otherwise Children is left empty.
    /// </summary>
    public IBTNodeProperties CloneProperties(bool includeChildren = false)
    {
        var result = Properties;
        result.Children = includeChildren
            ? NodeFactory.ToMetadata(ChildrenAsList.Items.OfType<INode>().Select(x => (IAuraProperties) x.CloneProperties(includeChildren: true))).ToList()
            : new List<PoeConfigMetadata<IAuraProperties>>();
        return result;
    }

    /// <summary>
    /// The children of the given kind, in order.
    /// </summary>
    protected IEnumerable<TNode> GetNodes<TNode>()
    {
        return ChildrenAsList.Items.OfType<TNode>();
    }
}
