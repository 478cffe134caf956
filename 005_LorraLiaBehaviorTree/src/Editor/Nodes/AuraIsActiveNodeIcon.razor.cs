/*
 * Declares an empty Blazor reactive component for an AuraIsActiveNode, registered under the node
 * icon view key.
 */
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.Conditions;
using TordaLor.Blazor.Services;
using TordaLor.Logging;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class AuraIsActiveNodeIcon : TordaLor.Blazor.BlazorReactiveComponent<AuraIsActiveNode>
{
}
