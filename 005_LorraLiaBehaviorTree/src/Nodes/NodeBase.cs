/*
 * Holds the state shared by behavior tree nodes: services injected through Unity's Dependency
 * attribute, properties marked AuraProperty, child collections, tick status and timing, and the
 * node's place in the tree. Depth and Root are not stored; each read walks up the Parent chain.
 * Subclasses supply TickInternal, and Reset clears the node's status through ResetStatus.
 */
using System;
using System.Numerics;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Scaffolding;
using LorraLia.BehaviorTree.Services;
using LorraLia.Shared;
using LorraLia.Shared.Model;
using LorraLia.Shared.Services;
using JetBrains.Annotations;
using TordaLor;
using TordaLor.Bindings;
using TordaLor.Prism;
using TordaLor.Scaffolding;
using ReactiveUI;
using Unity;

namespace LorraLia.BehaviorTree.Nodes;

public abstract partial class NodeBase<T> : AuraObjectBase<T>, INode<T> where T : BTNodePropertiesBase, new()
{
    [Dependency]
    public IAuraEventLoggingService EventLoggingService { get; init; }
    
    [Dependency]
    public IBTNodeStorage NodeStorage { get; init; }
    
    [Dependency]
    public IEyeEntityFactory NodeFactory { get; init; }

    [Dependency]
    public IFactory<ILazyAuraObjectCache<INode>, IEntityContainer, ISourceCache<INode, string>, IScheduler> NodeCacheFactory { get; init; }
    
    [Dependency]
    public IClock Clock { get; init; }

    [Dependency]
    public IUnityContainer Container { get; init; }
    
    [AuraProperty]
    public Vector2 Position { get; set; }

    [AuraProperty]
    public string Name { get; set; }

    /// <summary>
    /// A node with no parent has depth 0, its child 1 and its grandchild 2.
    /// </summary>
    public int Depth => Parent == null ? 0 : Parent.Depth + 1;

    [AuraProperty]
    public bool IsEnabled { get; set; }

    public bool IsSelected { get; set; }
    
    public bool IsRemoving { get; set; }

    public bool IsFrozen => IsFrozenState.IsEnabled;

    public AnnotatedBoolean IsFrozenState { get; private set; } = new(false);

    public IObservableCache<IBTNode, BTNodeId> Children { get; }

    public IObservableList<IBTNode> ChildrenAsList { get; }
    
    public IObservableCache<IBTNode, BTNodeId> FlattenChildren { get; }

    public IObservableCache<IBTNode, string> FlattenChildrenById { get; }

    public IObservableCache<IAuraObject, string> ChildrenById { get; }
    
    public ContainerChildIdStrategy ChildIdStrategy { get; }

    public ISourceCache<INode, string> ChildrenSource { get; }

    /// <summary>
    /// Null is allowed; ControlFlowNode treats a null root status as Idle.
    /// </summary>
    public NodeStatus? Status { get; private set; }

    public DateTime? LastTickTimestamp { get; private set; }

    public TimeSpan? LastTickDuration { get; private set; }

    public bool IsBusy { get; private set; }

    public bool IsReady { get; }

    public bool CanRemove { get; }
    
    public bool IsParentChanging { get; }

    public string ShortDescription { get; protected set; }
    
    public string DefaultName { get; protected set; }

    public virtual int MaxInputs => 1;
    
    /// <summary>
    /// By default a node takes one input and has no outputs; ControlFlowNode and MacroNode override
    /// this to allow one output.
    /// </summary>
    public virtual int MaxOutputs => 0;

    public virtual BTAutoSizeMode AutoSize => BTAutoSizeMode.WidthAndHeight;

    public BTNodeId NodeId { get; }

    public IBTNode Parent { get; set; }

    /// <summary>
    /// A node with no parent is its own root, which is the node whose Status ControlFlowNode checks
    /// before each pass.
    /// </summary>
    public IBTNode Root => Parent == null ? this : Parent.Root;
    
    public IBehaviorTreeBlackboard Blackboard { get; set; }
    
    public IBehaviorTreeSession Session { get; set; }

    /// <summary>
    /// ControlFlowNode seals this, and MacroNode runs its steps here.
    /// </summary>
    protected abstract Task<NodeStatus> TickInternal(CancellationToken cancellationToken);

    /// <summary>
    /// ControlFlowNode's override resets its children's status first, then calls this to reset its
    /// own.
    /// </summary>
    public virtual void Reset()
    {
        ResetStatus();
    }
}
