using AntDesign;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    public partial class BehaviorTreeNodeEditor : BlazorReactiveComponent<BehaviorTreeNode>
    {
    }
}
