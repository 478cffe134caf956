using System.Linq.Expressions;
using LorraLia.Blazor.Components.Metatypes;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.MetaTypes;
using LorraLia.Shared.Model;
using Gu.Localization;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Extensions;
using TordaLor.Blazor.Controls.Primitives;
using TordaLor.Scaffolding;
using TordaLor.StateMachines;

namespace LorraLia.Blazor.Controls;

/// <summary>
/// Picks a region anchor; pairs Anchor with AnchorChanged so callers can two-way bind it.
/// </summary>
public class RegionAnchorSelector : BlazorReactiveComponent
{
    [Parameter]
    public RegionAnchorType Anchor { get; set; } 
    
    [Parameter]
    public EventCallback<RegionAnchorType> AnchorChanged { get; set; } 
}
