using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;

namespace LorraLia.DefaultAuras.Overlays.Graph;

/// <summary>
/// Ties this editor to DependenciesGraphAuraOverlay; with an empty body, everything it does comes
/// from BlazorReactiveComponent.
/// </summary>
[BlazorView(DataContextType = typeof(DependenciesGraphAuraOverlay))]
public partial class DependenciesGraphAuraOverlayEditorComponent : BlazorReactiveComponent
{
}
