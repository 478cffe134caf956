using System.Reactive.Linq;
using AntDesign;
using DynamicData;
using DynamicData.Alias;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using TreeNode = AntDesign.TreeNode<LorraLia.BehaviorTree.Nodes.IBTNode>;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class BehaviorTreeNodeEditor : BlazorReactiveComponent<BehaviorTreeNode>
{
}
