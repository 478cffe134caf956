using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DynamicData;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using TordaLor.Scaffolding;

namespace TordaLor.Blazor.Rendering;

/// <summary>
/// A list that keeps the items of ItemsSourceBinding and renders each one that passes both filters
/// with TItemComponent, handing the item over as its Item parameter. With IsScrollOptimized only
/// the rows in view are rendered, each RowHeight pixels high.
/// </summary>
public class SelectableComponentContainer<TItem, TItemComponent> : ComponentBase, IDisposable
    where TItemComponent : IComponent
{
    private readonly ObservableCollection<TItem> items = new();
    private IObservable<IChangeSet<TItem>> boundSource;
    private IDisposable subscription;

    [Parameter]
    public IObservable<IChangeSet<TItem>> ItemsSourceBinding { get; set; }

    [Parameter]
    public Func<TItem, AnnotatedBoolean> ItemsSourceFilter { get; set; }

    [Parameter]
    public Func<TItem, AnnotatedBoolean> ItemsSourceFilter2 { get; set; }

    [Parameter]
    public bool CanSelect { get; set; }

    [Parameter]
    public bool StickyEnd { get; set; }

    [Parameter]
    public bool IsScrollOptimized { get; set; }

    [Parameter]
    public bool IsFluentList { get; set; }

    [Parameter]
    public float RowHeight { get; set; } = 24f;

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        if (ReferenceEquals(boundSource, ItemsSourceBinding))
        {
            return;
        }

        subscription?.Dispose();
        items.Clear();
        boundSource = ItemsSourceBinding;
        subscription = boundSource?
            .Subscribe(changes =>
            {
                InvokeAsync(() =>
                {
                    items.Clone(changes);
                    StateHasChanged();
                });
            });
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var visible = items.Where(Passes).ToList();
        if (IsScrollOptimized)
        {
            builder.OpenComponent<Virtualize<TItem>>(0);
            builder.AddComponentParameter(1, nameof(Virtualize<TItem>.Items), visible);
            builder.AddComponentParameter(2, nameof(Virtualize<TItem>.ItemSize), RowHeight);
            builder.AddComponentParameter(3, nameof(Virtualize<TItem>.ChildContent), (RenderFragment<TItem>) (item => row => RenderItem(row, item)));
            builder.CloseComponent();
            return;
        }

        foreach (var item in visible)
        {
            RenderItem(builder, item);
        }
    }

    public void Dispose()
    {
        subscription?.Dispose();
    }

    private bool Passes(TItem item)
    {
        return (ItemsSourceFilter == null || ItemsSourceFilter(item)) && (ItemsSourceFilter2 == null || ItemsSourceFilter2(item));
    }

    private static void RenderItem(RenderTreeBuilder builder, TItem item)
    {
        builder.OpenComponent<TItemComponent>(10);
        builder.AddComponentParameter(11, "Item", item);
        builder.CloseComponent();
    }
}
