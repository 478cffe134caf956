/*
 * Hosts the Rete graph editor for a behavior tree. It fills the editor from the view model's node
 * list once the first render has bound the editor reference. It also follows the window view
 * model's visibility and exposes the latest value through IsVisible.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AntDesign;
using BlazorReteJs;
using LorraLia.BehaviorTree.Editor.Rete;
using LorraLia.BehaviorTree.Nodes;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor.Rete;

public partial class BTReteComponent : BlazorReactiveComponent<IBlazorWindow>
{
    [Parameter]
    public EventCallback<MouseEventArgs> OnContextMenu { get; set; }

    [Inject]
    public INotificationService NotificationService { get; init; }

    [Inject]
    public IServiceProvider ServiceProvider { get; init; }

    public ICommandWrapper RefreshCommand { get; }

    [Parameter]
    public IReactiveBehaviorTreeEditor BTEditor { get; set; }

    [Parameter]
    public IBehaviorTreeNode BehaviorTree { get; set; }

    [Parameter]
    public IBTReteComponentViewModel ReteEditor { get; set; }

    public bool IsVisible => visibleSubject.Value;

    public BlazorReteEditor<BTReteNodeParams> ReteEditorRef { get; private set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The default emission at the start reads the current Visible value at once instead of
        // waiting for the first VisibleChanged event. DistinctUntilChanged then drops repeats, so
        // visibleSubject only receives real changes.
        disposables.Add(
            Observable.FromEventPattern<EventHandler, EventArgs>(h => ViewModel.VisibleChanged += h, h => ViewModel.VisibleChanged -= h)
                .StartWithDefault()
                .Select(x => ViewModel.Visible)
                .DistinctUntilChanged()
                .SubscribeAsync(x => visibleSubject.OnNext(x), Log.HandleUiException));
    }

    protected override async Task OnAfterFirstRenderAsync()
    {
        await base.OnAfterFirstRenderAsync();

        // ReteEditorRef is bound only after rendering, which is why the editor is filled here.
        // Clearing first leaves it holding just the contents of ReteEditor.Nodes, each added in
        // list order and awaited before the next.
        await ReteEditorRef.Clear();
        foreach (var reteNode in ReteEditor.Nodes)
        {
            await ReteEditorRef.Add(reteNode.Content);
        }
    }
}
