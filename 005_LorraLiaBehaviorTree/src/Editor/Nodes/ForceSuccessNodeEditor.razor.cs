/*
 * Editor view for a force-success decorator model, tagged with the node editor template key, with
 * a helper that turns a node into render content.
 */
using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Decorators;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class ForceSuccessNodeEditor : BlazorReactiveComponent<ForceSuccessNode>
{
    /// <summary>
    /// The node is written as plain text content, so what appears is its ToString result.
    /// </summary>
    public RenderFragment RenderNode(IBTNode node)
    {
        return builder => { builder.AddContent(0, node); };
    }
}
