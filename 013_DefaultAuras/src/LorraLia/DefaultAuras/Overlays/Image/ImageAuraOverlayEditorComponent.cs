using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;
using TordaLor.Converters;
using TordaLor.Wpf.Scaffolding;

namespace LorraLia.DefaultAuras.Overlays.Image;

/// <summary>
/// Ties this editor to ImageAuraOverlay; the class declares no members, so it adds nothing beyond
/// BlazorReactiveComponent.
/// </summary>
[BlazorView(DataContextType = typeof(ImageAuraOverlay))]
public partial class ImageAuraOverlayEditorComponent : BlazorReactiveComponent
{
}
