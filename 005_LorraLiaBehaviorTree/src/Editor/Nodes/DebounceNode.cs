/*
 * Supplies the editor, icon and description views for a debounce node. After its first render, the
 * description polls the node's Delay timer every 50 ms. It keeps TimeLeft and CurrentDuration in
 * step with that timer, and TimeLeft feeds the progress percentage.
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

namespace LorraLia.BehaviorTree.Editor.Nodes;

public partial class DebounceNodeEditor : BlazorReactiveComponent<DebounceNode>
{
}

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public partial class DebounceNodeIcon : BlazorReactiveComponent<DebounceNode>;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class DebounceNodeDescription : BlazorReactiveComponent<DebounceNode>
{
    private TimeSpan timeLeft;
    private TimeSpan currentDuration;

    /// <summary>
    /// Gives 0 when Duration is zero or negative, which avoids dividing by zero. Otherwise, for
    /// example, a Duration of 2 s with 0.5 s left gives 25, clamped to the range 0–100.
    /// </summary>
    public double TimeLeftPercentage => ReactiveObj.Duration.Ticks <= 0 ? 0 : Math.Clamp(100 * (TimeLeft.Ticks / (float)ReactiveObj.Duration.Ticks), 0, 100);
    
    public TimeSpan TimeLeft
    {
        get { return timeLeft; }
        private set
        {
            // Update runs only on a real change, so polls that read the same value do nothing.
            if (timeLeft == value) return;
            timeLeft = value;
            Update();
        }
    }

    public TimeSpan CurrentDuration
    {
        get { return currentDuration; }
        private set
        {
            if (currentDuration == value) return;
            currentDuration = value;
            Update();
        }
    }

    /// <inheritdoc />
    protected override Task OnAfterFirstRenderAsync()
    {
        // Switch drops the previous 50 ms interval each time the Duration sequence emits, so only
        // one poll runs at a time.
        var timer = ReactiveObj.WhenAnyValue(x => x.Duration).StartWithEmpty()
            .Select(_ => Observable.Interval(TimeSpan.FromMilliseconds(50)))
            .Switch()
            .Subscribe(_ =>
            {
                if (!ReactiveObj.Delay.IsRunning)
                {
                    TimeLeft = TimeSpan.Zero;
                    CurrentDuration = TimeSpan.Zero;
                    return;
                }
                // Math.Max holds this at zero once elapsed time passes Duration; for example, 1000
                // ms with 1200 ms elapsed gives zero.
                TimeLeft = TimeSpan.FromMilliseconds(Math.Max(0, ReactiveObj.Duration.TotalMilliseconds - ReactiveObj.Delay.ElapsedMilliseconds));
                CurrentDuration = ReactiveObj.Delay.Elapsed;
            });
        TrackDisposable(timer);
        return Task.CompletedTask;
    }
}
