using LorraLia.BehaviorTree.Nodes.Actions;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using System.Reactive.Linq;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class ExecuteAuraNodeDescription : BlazorReactiveComponent<ExecuteAuraNode>
{
}
