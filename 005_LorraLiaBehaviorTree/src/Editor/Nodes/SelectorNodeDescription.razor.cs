using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Reactive;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class SelectorNodeDescription : BlazorReactiveComponent<SelectorNode>
{
}
