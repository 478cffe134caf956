/*
 * Editor component for a behavior tree root node that exposes a single command for removing the
 * root's enabling condition.
 */
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public class BehaviorTreeRootNodeEditor : BlazorReactiveComponent<BehaviorTreeRootNode>
{
    public ICommandWrapper RemoveEnablingCondition { get; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) { }
}
