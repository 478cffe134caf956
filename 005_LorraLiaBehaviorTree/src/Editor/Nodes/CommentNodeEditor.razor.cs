using LorraLia.BehaviorTree.Nodes;
using TordaLor.Blazor;
using TordaLor.Reactive;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class CommentNodeEditor : BlazorReactiveComponent<CommentNode>
{
}
