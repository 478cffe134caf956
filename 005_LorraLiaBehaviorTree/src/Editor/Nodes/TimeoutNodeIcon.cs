namespace LorraLia.BehaviorTree.Editor.Nodes
{
    using LorraLia.BehaviorTree.Nodes;
    using LorraLia.BehaviorTree.Nodes.Decorators;
    using Microsoft.AspNetCore.Components;
    using TordaLor.Blazor;
    using TordaLor.Blazor.Services;

    /// <summary>
    /// The shared view key lets the editor find this icon among the node icons for TimeoutNode.
    /// </summary>
    [BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
    public partial class TimeoutNodeIcon : BlazorReactiveComponent<TimeoutNode>
    {
    }
}
