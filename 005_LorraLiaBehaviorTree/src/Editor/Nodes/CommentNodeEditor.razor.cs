using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class CommentNodeEditor : BlazorReactiveComponent<CommentNode>
{
}
