using TordaLor.Blazor;
using LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes
{
    public partial class SubTreeNodeEditor : BlazorReactiveComponent<SubTreeNode>
    {
        
    }
}
