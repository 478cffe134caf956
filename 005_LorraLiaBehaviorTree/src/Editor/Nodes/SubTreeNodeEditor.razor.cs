using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class SubTreeNodeEditor : BlazorReactiveComponent<SubTreeNode>
{
   
}
