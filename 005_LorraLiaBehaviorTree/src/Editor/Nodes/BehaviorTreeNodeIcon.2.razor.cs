using DynamicData;
using DynamicData.Alias;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Services;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.UI;
using System.Reactive.Linq;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public partial class BehaviorTreeNodeIcon : BlazorReactiveComponent<BehaviorTreeNode>
{
}
