using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class CommentNodeEditor : BlazorReactiveComponent<CommentNode>
{
}
