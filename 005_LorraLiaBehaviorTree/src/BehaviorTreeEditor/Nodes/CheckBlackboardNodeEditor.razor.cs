using AntDesign;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using TordaLor.Blazor;
using LorraLia.BehaviorTree.Nodes.Conditions;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    public partial class CheckBlackboardNodeEditor : BlazorReactiveComponent<CheckBlackboardNode>
    {
        
    }
}
