using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes.Macro;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class MacroBlockNodeEditor : BlazorReactiveComponent<MacroBlockNode>
{
}
