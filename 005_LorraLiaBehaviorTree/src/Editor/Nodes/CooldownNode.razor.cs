/*
 * Declares the description view for a CooldownNode, registered under the node description view
 * key, with read-only time-left values as a percentage and as a TimeSpan.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.BehaviorTree.Nodes.Decorators;
using LorraLia.Shared.Modularity;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class CooldownNodeDescription : TordaLor.Blazor.BlazorReactiveComponent<CooldownNode>
{
    public double TimeLeftPercentage { get; }

    public TimeSpan TimeLeft { get; }

    /// <summary>
    /// Only defers to the base first-render hook, so it adds no behavior of its own.
    /// </summary>
    protected override Task OnAfterFirstRenderAsync()
    {
        return base.OnAfterFirstRenderAsync();
    }
}
