namespace LorraLia.BehaviorTree.Editor.Nodes
{
    using LorraLia.BehaviorTree.Nodes;
    using LorraLia.BehaviorTree.Nodes.Decorators;
    using Microsoft.AspNetCore.Components;
    using TordaLor.Blazor;

    /// <summary>
    /// Editing panel for a timeout node; the component is bound to the TimeoutNode it edits.
    /// </summary>
    public partial class TimeoutNodeEditor : BlazorReactiveComponent<TimeoutNode>
    {
    }
}
