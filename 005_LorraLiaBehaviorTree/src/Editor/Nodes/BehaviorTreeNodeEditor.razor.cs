using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Nodes;

/// <summary>
/// Editor view for a tree node.
/// </summary>
[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class BehaviorTreeNodeEditor : TordaLor.Blazor.BlazorReactiveComponent<BehaviorTreeNode>
{
}
