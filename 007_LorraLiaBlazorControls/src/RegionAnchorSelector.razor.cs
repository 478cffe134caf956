/*
 * Declares the parameters of a region-anchor picker; Anchor and AnchorChanged follow Blazor's
 * pairing for two-way binding with @bind-Anchor.
 */
using System.Linq.Expressions;
using LorraLia.Shared.Bindings;
using LorraLia.Shared.Model;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls;

public partial class RegionAnchorSelector : BlazorReactiveComponent
{
    [Parameter]
    public RegionAnchorType Anchor { get; set; } 
    
    [Parameter]
    public EventCallback<RegionAnchorType> AnchorChanged { get; set; } 
}
