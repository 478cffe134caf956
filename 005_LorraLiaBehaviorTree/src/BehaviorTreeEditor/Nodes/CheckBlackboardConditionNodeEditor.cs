/*
 * Reactive component for a CheckBlackboardNode condition, with no members beyond its generic base.
 */
using LorraLia.BehaviorTree.Nodes.Conditions;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class CheckBlackboardConditionNodeEditor : BlazorReactiveComponent<CheckBlackboardNode>
{
}
