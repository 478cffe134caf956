/*
 * Supplies the editor, icon and description views for a timeout node. After its first render, the
 * description copies the node's own TimeLeft every 50 ms. It asks for a re-render each time, and
 * TimeLeft feeds a percentage of Duration.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes.Decorators;
using JetBrains.Annotations;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;
using ReactiveUI;
using LorraLia.BehaviorTree.Nodes;

namespace LorraLia.BehaviorTree.Editor.Nodes;

public class TimeoutNodeEditor : BlazorReactiveComponent<TimeoutNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class TimeoutNodeIcon: BlazorReactiveComponent<TimeoutNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class TimeoutNodeDescription : BlazorReactiveComponent<TimeoutNode>
{
    /// <summary>
    /// Gives 0 when Duration is zero or negative. Otherwise, for example, 3 s left of 12 s gives
    /// 25, clamped to the range 0–100.
    /// </summary>
    public double TimeLeftPercentage => ReactiveObj.Duration.Ticks <= 0 ? 0 : Math.Clamp(100 * (TimeLeft.Ticks / (float)ReactiveObj.Duration.Ticks), 0, 100);
    
    /// <summary>
    /// The setter does not call Update; the poll requests a re-render after each change so the
    /// value is shown.
    /// </summary>
    public TimeSpan TimeLeft { get; private set; }

    /// <inheritdoc />
    protected override Task OnAfterFirstRenderAsync()
    {
        // Switch replaces the running 50 ms interval whenever the Duration sequence emits, so only
        // one poll is active.
        var timer = ReactiveObj.WhenAnyValue(x => x.Duration).StartWithEmpty()
            .Select(_ => Observable.Interval(TimeSpan.FromMilliseconds(50)))
            .Switch()
            .Subscribe(_ =>
            {
                TimeLeft = ReactiveObj.TimeLeft;
                // InvokeAsync runs StateHasChanged on the component's dispatcher, since the
                // interval ticks arrive off that context.
                InvokeAsync(StateHasChanged);
            });
        TrackDisposable(timer);
        return Task.CompletedTask;
    }
}
