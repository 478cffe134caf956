/*
 * Reactive component for a SetBlackboardNode action that adds nothing to its
 * BlazorReactiveComponent base.
 */
using LorraLia.BehaviorTree.Nodes.Actions;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class SetBlackboardConditionNodeEditor : BlazorReactiveComponent<SetBlackboardNode>
{
}
