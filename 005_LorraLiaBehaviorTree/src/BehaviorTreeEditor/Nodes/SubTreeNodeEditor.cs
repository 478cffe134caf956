/*
 * Reactive component for a SubTreeNode control-flow node, with no members of its own.
 */
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class SubTreeNodeEditor : BlazorReactiveComponent<SubTreeNode>
{
}
