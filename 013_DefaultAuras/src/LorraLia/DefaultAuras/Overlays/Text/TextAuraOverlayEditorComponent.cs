using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Blazor.Wpf;

namespace LorraLia.DefaultAuras.Overlays.Text;

/// <summary>
/// Ties this editor to TextAuraOverlay; the class has no members, so all behaviour comes from
/// BlazorReactiveComponent.
/// </summary>
[BlazorView(DataContextType = typeof(TextAuraOverlay))]
public partial class TextAuraOverlayEditorComponent : BlazorReactiveComponent
{
}
