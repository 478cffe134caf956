using System.Reactive.Disposables;
using System.Threading;
using LorraLia.BehaviorTree;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.Shared.Services;
using LorraLia.UI.Core.Models;
using TordaLor.Scaffolding;

namespace LorraLia.Shared.Items;

/// <summary>
/// A behavior tree of the aura tree: its root node is built from the saved root properties through the entity
/// factory (the node kinds are registered by the behavior-tree part); a tick runs the root.
/// </summary>
public sealed class EyeBehaviorTree : EyeItemBase<AuraBehaviorTreeProperties>, IBehaviorTree
{
    private readonly SerialDisposable rootAnchors = new();
    private bool isLoaded;

    public EyeBehaviorTree(IEyeSharedServices sharedServices, IEyeEntityFactory entityFactory) : base(sharedServices, entityFactory)
    {
        rootAnchors.AddTo(Anchors);
    }

    public IBTNode BehaviorTreeRoot { get; private set; }

    public Task<NodeStatus> Tick(CancellationToken cancellationToken)
    {
        return BehaviorTreeRoot == null ? Task.FromResult(NodeStatus.Failure) : BehaviorTreeRoot.Tick(cancellationToken);
    }

    protected override void VisitLoad(AuraBehaviorTreeProperties source)
    {
        base.VisitLoad(source);
        isLoaded = source.IsLoaded;
        (BehaviorTreeRoot as IDisposable)?.Dispose();
        var rootProperties = source.TreeRoot ?? new BehaviorTreeRootProperties();
        if (!EntityFactory.CanCreateModel(rootProperties))
        {
            Log.Warn($"Behavior tree nodes are not registered, {this} has no root");
            BehaviorTreeRoot = null;
            return;
        }
        var root = EntityFactory.Create<IAuraObject>(rootProperties);
        root.Context = this;
        BehaviorTreeRoot = (IBTNode) root;
        // A change saved in the root (its nodes included) is a change of the tree, which the shared services save.
        var anchors = new CompositeDisposable();
        rootAnchors.Disposable = anchors;
        RaisePropertiesWhen(root.PropertiesChanges, anchors);
    }

    protected override void VisitSave(AuraBehaviorTreeProperties target)
    {
        base.VisitSave(target);
        target.IsLoaded = isLoaded;
        target.TreeRoot = (BehaviorTreeRootProperties) ((IAuraObject) BehaviorTreeRoot)?.Properties;
    }

    public override void Dispose()
    {
        (BehaviorTreeRoot as IDisposable)?.Dispose();
        base.Dispose();
    }
}
