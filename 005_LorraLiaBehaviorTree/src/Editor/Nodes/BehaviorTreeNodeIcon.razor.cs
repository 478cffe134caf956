/*
 * Declares an empty Blazor reactive component for a BehaviorTreeNode, registered under the node
 * icon view key.
 */
using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Services;
using TordaLor.Blazor.Services;
using TordaLor.Logging;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class BehaviorTreeNodeIcon : TordaLor.Blazor.BlazorReactiveComponent<BehaviorTreeNode>
{
}
