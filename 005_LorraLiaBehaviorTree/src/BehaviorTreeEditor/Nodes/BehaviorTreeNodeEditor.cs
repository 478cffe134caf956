/*
 * Reactive component for a BehaviorTreeNode that adds no members of its own to
 * BlazorReactiveComponent.
 */
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class BehaviorTreeNodeEditor : BlazorReactiveComponent<BehaviorTreeNode>
{
}
