/*
 * Settings editor component bound to a behavior tree root node. It is declared partial, and this
 * rendering override emits nothing.
 */
using LorraLia.Shared.Services;
using TordaLor.Blazor;
using TordaLor.Blazor.Rendering;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BehaviorTreeRootNodeSettingsEditor : BlazorReactiveComponent<BehaviorTreeRootNode>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) { }
}
