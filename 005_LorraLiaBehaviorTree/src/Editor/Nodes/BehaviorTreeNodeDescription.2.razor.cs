/*
 * Description view for a BehaviorTreeNode, tagged with the BehaviorTreeNodeDescriptionTemplate
 * view key, that carries a settable reference to the tree's root.
 */
using System.Reactive.Linq;
using AntDesign;
using DynamicData;
using DynamicData.Alias;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using Microsoft.AspNetCore.Components.Forms;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using TreeNode = AntDesign.TreeNode<LorraLia.BehaviorTree.Nodes.IBTNode>;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class BehaviorTreeNodeDescription : BlazorReactiveComponent<BehaviorTreeNode>
{
    /// <summary>
    /// Typed as the IBehaviorTreeRootNode interface, so any root implementation can be assigned.
    /// </summary>
    public IBehaviorTreeRootNode Root { get; set; }
}
