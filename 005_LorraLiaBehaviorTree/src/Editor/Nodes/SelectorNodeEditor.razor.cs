using TordaLor.Blazor.Services;
using DynamicData.Binding;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class SelectorNodeEditor : BlazorReactiveComponent<SelectorNode>
{
}
