/*
 * Contract for a Rete-based view of one behavior tree. It holds the tree, a read-only flag, layout
 * options and a cache of selected nodes keyed by BehaviorTreeNodeId. It offers async operations to
 * add nodes built from property objects, zoom, arrange, select nodes and delete the selection.
 */
using DynamicData;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Scaffolding;
using BlazorReteJs;
using BlazorReteJs.Api;

namespace LorraLia.BehaviorTree;

public interface IBehaviorTreeReteComponent : IDisposableReactiveObject
{
    IBehaviorTreeNode BehaviorTree { get; set; }
    
    bool IsReadOnly { get; set; }
    bool ShowBackground { get; set; }
    
    bool AutoArrange { get; set; }
    bool ArrangeAnimate { get; set; }
    ReteArrangeDirection ArrangeDirection { get; set; }
    ReteArrangeAlgorithm ArrangeAlgorithm { get; set; }

    ISourceCache<INodeBase, BehaviorTreeNodeId> SelectedNodes { get; }
    
    Task<IReadOnlyList<INodeBase>> AddNodes(INodeProperties[] nodesProperties);
    Task Zoom();
    Task Arrange();
    Task SelectAll();
    Task Select(IEnumerable<INodeBase> nodes);
    Task DeleteSelected();
}
