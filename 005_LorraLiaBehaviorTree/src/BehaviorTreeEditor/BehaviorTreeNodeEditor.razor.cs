/*
 * Renders the editor for one behavior tree node and can advance the node on a timer.
 * BuildRenderTree first adds a blackboard editor when the node implements INodeBlackboard. It then
 * adds a DynamicComponent whose type BehaviorTreeNodeEditorContext picks from the node's runtime
 * type. StartTick and StopTick share TickCancellationTokenSource, and the timer runs until that
 * source is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Scaffolding;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.BehaviorTreeEditor;

public class BehaviorTreeNodeEditor : BlazorReactiveComponent<INodeBase>
{
    [Parameter]
    public bool DebugMode { get; set; }

    public CancellationTokenSource TickCancellationTokenSource { get; private set; }

    public Task StopTick()
    {
        Log.Info($"Discarded tick token");
        // Cancel comes before Dispose so the timer tied to the token stops. If no tick was
        // started, the null-conditional calls do nothing and the property stays null.
        TickCancellationTokenSource?.Cancel();
        TickCancellationTokenSource?.Dispose();
        TickCancellationTokenSource = null;
        return Task.CompletedTask;
    }

    public Task StartTick()
    {
        var tickCancellationTokenSource = new CancellationTokenSource();
        Log.Info($"Created new tick token: {tickCancellationTokenSource.GetHashCode()}");
        // This replaces any earlier source without cancelling it, and StopTick only reaches the
        // source stored last.
        TickCancellationTokenSource = tickCancellationTokenSource;
        // The first tick fires at once because the due time is TimeSpan.Zero, and later ticks fire
        // every 1000 ms.
        Observable.Timer(TimeSpan.Zero, TimeSpan.FromMilliseconds(1000))
            .WithCancellation(tickCancellationTokenSource.Token)
            .Subscribe(x =>
            {
                ViewModel.TickNextWithDelay();
                // The timer callback runs outside the renderer's context, so the re-render goes
                // through InvokeAsync.
                InvokeAsync(() =>
                {
                    StateHasChanged();
                });
            });
        return Task.CompletedTask;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ViewModel is INodeBlackboard nodeBlackboard)
        {
            builder.OpenComponent<BehaviorTreeBlackboardEditor>(0);
            builder.AddAttribute(1, "ViewModel", nodeBlackboard.NodeBlackboard);
            builder.AddComponentReferenceCapture(2, x => ((BehaviorTreeBlackboardEditor)x).WithAttachedTo(ViewModel).WithinLeftPanel());
            builder.CloseComponent();
        }
        
        builder.OpenComponent<DynamicComponent>(0);
        builder.AddAttribute(1, "Type", BehaviorTreeNodeEditorContext.Default.GetEditorType(ViewModel.GetType()));
        // The chosen editor receives the node through a parameter named ViewModel.
        builder.AddAttribute(2, "Parameters", new Dictionary<string, object>() { { "ViewModel", ViewModel } });
        builder.CloseComponent();
    }
}
