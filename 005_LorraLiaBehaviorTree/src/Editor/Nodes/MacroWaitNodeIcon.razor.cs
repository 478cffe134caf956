using LorraLia.BehaviorTree.Nodes.Macro;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public partial class MacroWaitNodeIcon : BlazorReactiveComponent<MacroWaitNode>
{
}
