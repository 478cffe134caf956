using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class SubTreeNodeDescription : BlazorReactiveComponent<SubTreeNode>
{
    
}
