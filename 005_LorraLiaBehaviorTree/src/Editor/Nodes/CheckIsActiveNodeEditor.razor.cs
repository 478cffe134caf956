using TordaLor.Blazor.Services;
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Conditions;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class CheckIsActiveNodeEditor : TordaLor.Blazor.BlazorReactiveComponent<CheckIsActiveNode>
{
}
