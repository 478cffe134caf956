using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.Shared.Services;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using System.Reactive.Linq;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public partial class ExecuteAuraNodeIcon : BlazorReactiveComponent<ExecuteAuraNode>
{
}
