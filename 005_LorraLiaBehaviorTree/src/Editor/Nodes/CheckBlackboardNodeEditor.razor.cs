using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Repl;
using TordaLor.Blazor;
using System.Reactive.Linq;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class CheckBlackboardNodeEditor : BlazorReactiveComponent<CheckBlackboardNode>
{
}
