using System.Windows;
using LorraLia.BehaviorTree.Nodes.Conditions;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public partial class CheckIsActiveNodeIcon : TordaLor.Blazor.BlazorReactiveComponent<CheckIsActiveNode>
{
}
