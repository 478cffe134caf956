using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class SelectorNodeDescription : BlazorReactiveComponent<SelectorNode>
{
}
