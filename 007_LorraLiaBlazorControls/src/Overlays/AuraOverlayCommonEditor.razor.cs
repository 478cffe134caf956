/*
 * Declares the two inputs for an editor of settings shared by overlay types: the overlay instance
 * and a properties editor typed to the same overlay. Both are marked EditorRequired, so Blazor
 * warns when either is omitted.
 */
using System.Linq.Expressions;
using LorraLia.Blazor.Controls;
using LorraLia.Controls.Overlay.ViewModels;
using LorraLia.Shared;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.Overlays;
using LorraLia.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using TordaLor.Blazor;
using TordaLor.Scaffolding;
using SixLabors.ImageSharp;

namespace LorraLia.Blazor.Controls.Overlays;

public class AuraOverlayCommonEditor<TOverlay> : BlazorReactiveComponent where TOverlay : class, IAuraOverlay
{
    [Parameter, EditorRequired]
    public TOverlay Source { get; set; }
        
    [Parameter, EditorRequired]
    public IOverlayPropertiesEditor<TOverlay> Editor { get; set; }

    protected override void OnInitialized()
    {
    }
}
