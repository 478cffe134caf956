using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class CommentNodeDescription : BlazorReactiveComponent<CommentNode>
{
}
