/*
 * Blazor component bound to a web aura dependency graph; it holds the Rete editor reference and a
 * loaded flag that only the component itself can set.
 */
#nullable enable
using BlazorReteJs;
using BlazorReteJs.Api;
using DynamicData;
using LorraLia.Shared;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Converters;
using PropertyChanged;

namespace LorraLia.DefaultAuras.DependenciesViewer;

[AddINotifyPropertyChangedInterface]
public class WebAuraGraph : BlazorReactiveComponent<IWebAuraDependenciesGraph>
{
    protected BlazorReteEditor ReteEditor { get; set; } = default!;
    protected bool ReteEditorIsLoaded { get; private set; }
}
