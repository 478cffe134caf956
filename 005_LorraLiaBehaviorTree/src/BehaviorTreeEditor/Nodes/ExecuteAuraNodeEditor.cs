/*
 * Reactive component for an ExecuteAuraNode action; every member it has is inherited from
 * BlazorReactiveComponent.
 */
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.BehaviorTree.Nodes.Decorators;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class ExecuteAuraNodeEditor : BlazorReactiveComponent<ExecuteAuraNode>
{
}
