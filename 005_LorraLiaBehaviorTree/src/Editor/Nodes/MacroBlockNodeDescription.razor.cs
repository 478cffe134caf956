using LorraLia.BehaviorTree.Nodes.Macro;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class MacroBlockNodeDescription : BlazorReactiveComponent<MacroBlockNode>
{
}
