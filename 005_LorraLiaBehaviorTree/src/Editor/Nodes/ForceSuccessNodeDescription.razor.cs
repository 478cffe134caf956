using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class ForceSuccessNodeDescription : BlazorReactiveComponent<ForceSuccessNode>
{
}
