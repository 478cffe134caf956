using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public partial class CommentNodeIcon : BlazorReactiveComponent<CommentNode>
{
}
