/*
 * Hosts the behavior-tree editor window and keeps the native window title in step with the view
 * model's Title, for as long as the component's disposables and Anchors keep the subscription
 * alive.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AntDesign;
using LorraLia.BehaviorTree.Editor.Rete;
using LorraLia.Shared.Metadata;
using LorraLia.Shared.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using ReactiveUI;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

public partial class BTWindow : BlazorReactiveComponent<IBlazorWindow>
{
    [Inject]
    public IBlazorWindowController WindowController { get; init; }

    [Inject]
    public IJsPoeBlazorUtils JsPoeBlazorUtils { get; init; }

    [Parameter]
    public bool AutoZoom { get; set; }

    [Parameter]
    public bool IsExpanded { get; set; }

    [Parameter]
    public bool ShowSettings { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Only distinct Title values are passed on, and a null title becomes the fixed default
        // text. The controller is set through the component's dispatcher and then the UI
        // dispatcher. Errors raised there go to the UI error handler, and errors in the stream
        // itself go to the general handler.
        disposables.Add(
            ViewModel.WhenAnyValue(x => x.Title)
                .DistinctUntilChanged()
                .Select(x => x ?? "Aura Editor")
                .Subscribe(x => this.InvokeAsyncSafe(() => InvokeOnUiAsync(() => this.WindowController.Title = x), Log.HandleUiException), Log.HandleException)
                .AddTo(Anchors));
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }
}
