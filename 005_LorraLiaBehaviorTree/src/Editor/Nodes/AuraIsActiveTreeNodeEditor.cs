/*
 * Editor component for an "Aura Is Active" condition node. It exposes two commands for its markup
 * to bind to: one opens a popup editor and the other removes an evaluator.
 */
using LorraLia.BehaviorTree.Nodes.Conditions;
using LorraLia.Shared.Services;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public class AuraIsActiveTreeNodeEditor : BlazorReactiveComponent<AuraIsActiveNode>
{
    public ICommandWrapper ShowPopupEditor { get; }
    
    public ICommandWrapper RemoveEvaluator { get; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) { }
}
