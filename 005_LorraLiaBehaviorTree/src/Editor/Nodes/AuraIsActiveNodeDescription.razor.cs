using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Conditions;
using TordaLor.Blazor.Services;
using TordaLor.Logging;

namespace LorraLia.BehaviorTree.Editor.Nodes;

/// <summary>
/// Registered under the description view key, so it supplies the node's description text.
/// </summary>
[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class AuraIsActiveNodeDescription : TordaLor.Blazor.BlazorReactiveComponent<AuraIsActiveNode>
{
}
