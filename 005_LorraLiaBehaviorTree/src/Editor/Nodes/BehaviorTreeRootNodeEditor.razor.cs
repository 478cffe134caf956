/*
 * Editor view for a BehaviorTreeRootNode, tagged with the BehaviorTreeNodeEditorTemplate key, that
 * exposes a command to remove an enabling condition and a read-only flag for hiding tree
 * instructions.
 */
using AntDesign;
using DynamicData;
using DynamicData.Alias;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using TreeNode = AntDesign.TreeNode<LorraLia.BehaviorTree.Nodes.IBTNode>;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class BehaviorTreeRootNodeEditor : BlazorReactiveComponent<BehaviorTreeRootNode>
{
    public ICommandWrapper RemoveEnablingCondition { get; }

    public bool HideTreeInstructions { get; }
}
