using TordaLor.Blazor.Services;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Decorators;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class RepeatNodeEditor : BlazorReactiveComponent<RepeatNode>
{
    /// <summary>
    /// Adds the node at sequence 0 as plain content, so its string form is rendered.
    /// </summary>
    public RenderFragment RenderNode(IBTNode node)
    {
        return builder => { builder.AddContent(0, node); };
    }
}
