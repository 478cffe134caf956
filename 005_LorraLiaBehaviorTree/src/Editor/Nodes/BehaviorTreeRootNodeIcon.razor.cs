using LorraLia.Shared.Services;
using TordaLor.Blazor.Services;
using TordaLor.Logging;

namespace LorraLia.BehaviorTree.Editor.Nodes;

/// <summary>
/// Icon view for root nodes, picked by its view key.
/// </summary>
[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public partial class BehaviorTreeRootNodeIcon : TordaLor.Blazor.BlazorReactiveComponent<BehaviorTreeRootNode>
{
}
