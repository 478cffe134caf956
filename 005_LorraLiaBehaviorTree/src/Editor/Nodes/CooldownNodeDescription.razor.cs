/*
 * Description view for a CooldownNode, tagged with the BehaviorTreeNodeDescriptionTemplate key,
 * that exposes the remaining time both as a percentage value and as a TimeSpan.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes.Decorators;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public partial class CooldownNodeDescription : BlazorReactiveComponent<CooldownNode>
{
    public double TimeLeftPercentage { get; }
    
    public TimeSpan TimeLeft { get; }
    
    /// <summary>
    /// Defers to the base after-first-render step and returns its task.
    /// </summary>
    protected override Task OnAfterFirstRenderAsync()
    {
        return base.OnAfterFirstRenderAsync();

    }
}
