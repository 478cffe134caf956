using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    [BlazorView(ViewKey = "BehaviorTreeNodeDescriptionTemplate")]
    public partial class AuraIsActiveNodeDescription : BlazorReactiveComponent<AuraIsActiveNode>
    {
    }
}
