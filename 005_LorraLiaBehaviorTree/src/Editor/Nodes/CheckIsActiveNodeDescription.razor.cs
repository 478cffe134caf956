using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Shared.Modularity;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Nodes;

/// <summary>
/// Description view for Is Active nodes, picked by its view key.
/// </summary>
[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class CheckIsActiveNodeDescription : TordaLor.Blazor.BlazorReactiveComponent<CheckIsActiveNode>
{
}
