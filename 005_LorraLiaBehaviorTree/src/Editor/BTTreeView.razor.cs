/*
 * Tree view of a behavior tree, hosted in a window view model, that mirrors the window's
 * visibility. On initialization it subscribes to the window's VisibleChanged event and pushes each
 * distinct visibility value into a subject that IsVisible reads. The subscription is kept in
 * disposables, so it lives only as long as the component.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using LorraLia.BehaviorTree.Editor.Rete;
using LorraLia.BehaviorTree.Nodes.ControlFlow;
using LorraLia.Shared.Metadata;
using Microsoft.AspNetCore.Components;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Scaffolding;

namespace LorraLia.BehaviorTree.Editor;

[BlazorView(IsForManualRegistrationOnly = true)]
public partial class BTTreeView : BlazorReactiveComponent<IBlazorWindow>
{
    /// <summary>
    /// Built once by reflection over System.Drawing.Color's static Color-typed properties, that is
    /// the named colors such as Red.
    /// </summary>
    public static readonly IReadOnlyList<Color> LabelColors = typeof(Color).GetProperties().Where(x => x.PropertyType == typeof(Color)).Select(x => (Color)x.GetValue(null)!).ToArray();

    public const string ParentTreeViewName = "ParentTreeView";

    [Parameter]
    public TreeViewSelectionMode SelectionMode { get; set; } = TreeViewSelectionMode.Multiple;

    [Parameter]
    public bool IsReadOnly { get; set; }

    [Parameter]
    public IReactiveBehaviorTreeEditor BTEditor { get; set; }

    [Parameter]
    public IBehaviorTreeNode BehaviorTree { get; set; }

    public bool IsVisible => visibleSubject.Value;

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The Select ignores the event payload and reads ViewModel.Visible, so the leading item
        // and every event yield the current value. DistinctUntilChanged drops repeats, and
        // failures go to Log.HandleUiException.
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
    }
}
