/*
 * Description view for a DebounceNode, tagged with the BehaviorTreeNodeDescriptionTemplate key,
 * that exposes read-only time-left values along with the current and configured durations.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class DebounceNodeDescription : BlazorReactiveComponent<DebounceNode>
{
    public double TimeLeftPercentage { get; }
    
    public TimeSpan TimeLeft { get; }
    
    public TimeSpan CurrentDuration { get; }
    
    public TimeSpan Duration { get; }

    /// <summary>
    /// Returns the base after-first-render task unchanged and adds no work of its own.
    /// </summary>
    protected override Task OnAfterFirstRenderAsync()
    {
        return base.OnAfterFirstRenderAsync();

    }
}
