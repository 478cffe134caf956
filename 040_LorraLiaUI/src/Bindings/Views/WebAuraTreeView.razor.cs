/*
 * Tree view component over the aura tree adapter. The parent supplies the click, double-click and
 * context-menu callbacks as parameters, and each callback receives the tree item event arguments.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Logging;
using TordaLor.Blazor;
using TordaLor.Blazor.Controls;
using LorraLia.Shared.Bindings;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.UI;

namespace LorraLia.UI.Bindings.Views;

public partial class WebAuraTreeView : BlazorReactiveComponent<IWebAuraTreeAdapter>
{
    [Parameter]
    public EventCallback<TreeViewEventArgs<ITreeViewItemViewModel>> OnClick { get; set; }
    
    [Parameter]
    public EventCallback<TreeViewEventArgs<ITreeViewItemViewModel>> OnDblClick { get; set; }
    
    [Parameter]
    public EventCallback<TreeViewEventArgs<ITreeViewItemViewModel>> OnContextMenu { get; set; }

    protected override async Task OnAfterFirstRenderAsync()
    {
        await base.OnAfterFirstRenderAsync();
    }
}
