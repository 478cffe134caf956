using LorraLia.BehaviorTree.Nodes.Macro;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class MacroWaitNodeEditor : BlazorReactiveComponent<MacroWaitNode>
{
}
