/*
 * Reactive component bound to an AuraIsActiveNode condition node; it adds no members, so all its
 * state and behavior come from BlazorReactiveComponent.
 */
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Shared;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor.Nodes;

public class AuraIsActiveTreeNodeEditor : BlazorReactiveComponent<AuraIsActiveNode>
{
}
