using System.Reactive.Linq;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Nodes;

/// <summary>
/// Editor view for a tree node.
/// </summary>
public class BehaviorTreeNodeEditor : TordaLor.Blazor.BlazorReactiveComponent<BehaviorTreeNode>
{
}
