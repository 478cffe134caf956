/*
 * Declares a Blazor reactive description component for any BehaviorTreeNode, with a settable Root
 * reference to a tree root node.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Services;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class BehaviorTreeNodeDescription : TordaLor.Blazor.BlazorReactiveComponent<BehaviorTreeNode>
{
    public IBehaviorTreeRootNode Root { get; set; } = null!;
}
