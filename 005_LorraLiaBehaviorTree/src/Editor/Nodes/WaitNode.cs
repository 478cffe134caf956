using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using LorraLia.BehaviorTree.Nodes.Actions;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Nodes;

[BlazorView(ViewTypeKey = "BehaviorTreeNodeDescriptionTemplate")]
public class WaitNodeDescription : BlazorReactiveComponent<WaitNode>
{
    /// <summary>
    /// Reads straight through to the model on every render, so the value is fresh at each timer
    /// tick.
    /// </summary>
    public double TimeLeftPercentage
    {
        get => Model.TimeLeftPercentage;
    }

    public TimeSpan TimeLeft
    {
        get => Model.TimeLeft;
    }

    /// <summary>
    /// The timer starts only after the first render, so no re-render is requested before the
    /// component exists on the page.
    /// </summary>
    protected override async Task OnAfterFirstRenderAsync()
    {
        await base.OnAfterFirstRenderAsync();

        // Polls every 150 ms, starting at once, because the remaining wait time changes without
        // any property notification; InvokeAsync marshals the re-render onto the renderer's
        // dispatcher. The subscription joins Anchors so polling stops when the component is
        // disposed.
        Observable.Timer(TimeSpan.Zero, TimeSpan.FromMilliseconds(150))
            .SubscribeAsync(async () => await InvokeAsync(StateHasChanged))
            .AddTo(Anchors);
    }
}

[BlazorView(ViewTypeKey = "BehaviorTreeNodeIconTemplate")]
public class WaitNodeIcon : BlazorReactiveComponent<WaitNode>
{
}

[BlazorView(ViewTypeKey = "BehaviorTreeNodeEditorTemplate")]
public partial class WaitNodeEditor : BlazorReactiveComponent<WaitNode>
{
}
