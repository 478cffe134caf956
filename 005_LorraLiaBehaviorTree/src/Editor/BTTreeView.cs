/*
 * Reactive Blazor component that takes a behavior tree root node as its data, and its render
 * override writes no markup.
 */
using AntDesign;
using AntDesign.TreeView;
using TordaLor.Blazor;
using TordaLor.Blazor.Rendering;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public class BTTreeView : BlazorReactiveComponent<BehaviorTreeRootNode>
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) { }
}
