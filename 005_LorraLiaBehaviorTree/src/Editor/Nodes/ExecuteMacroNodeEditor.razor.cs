using TordaLor.Blazor.Services;
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Actions;
using TordaLor.Blazor;
using TreeNode = AntDesign.TreeNode<LorraLia.BehaviorTree.Nodes.IBTNode>;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class ExecuteMacroNodeEditor : BlazorReactiveComponent<ExecuteMacroNode>
{
}
