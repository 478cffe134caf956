using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class SubTreeNodeEditor : BlazorReactiveComponent<SubTreeNode>
{
   
}
