using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree;

public sealed partial class BehaviorTreeRootNode
{
    /// <summary>
    /// The trees are the root's children, by id.
    /// </summary>
    public BehaviorTreeRootNode()
    {
        BehaviorTrees = ChildrenSource.Connect()
            .Filter(x => x is IBehaviorTreeNode)
            .Transform(x => (IBehaviorTreeNode) x)
            .AsObservableCache()
            .AddTo(Anchors);
    }

    /// <summary>
    /// Ticks the main tree; without one the root is Idle.
    /// </summary>
    protected override Task<NodeStatus> TickInternal(CancellationToken cancellationToken)
    {
        var mainTree = MainTree;
        return mainTree == null ? Task.FromResult(NodeStatus.Idle) : mainTree.Tick(cancellationToken);
    }
}
