using TordaLor.Blazor.Services;
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Actions;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class ExecuteAuraNodeEditor : BlazorReactiveComponent<ExecuteAuraNode>
{
}
