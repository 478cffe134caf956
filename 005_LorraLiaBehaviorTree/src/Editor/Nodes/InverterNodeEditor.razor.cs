/*
 * Editor view for an inverter decorator model, tagged with the node editor template key, with a
 * helper that turns a node into render content.
 */
using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Decorators;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class InverterNodeEditor : BlazorReactiveComponent<InverterNode>
{
    /// <summary>
    /// The node goes through the object overload of AddContent at sequence 0, so the rendered
    /// output is the node's ToString text rather than a component.
    /// </summary>
    public RenderFragment RenderNode(IBTNode node)
    {
        return builder => { builder.AddContent(0, node); };
    }
}
