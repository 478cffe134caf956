/*
 * Blazor view for a C# aura overlay that passes its data context to an injected overlay editor and
 * disposes that editor when the component is disposed.
 */
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Interop;
using JetBrains.Annotations;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Native;
using TordaLor.Scaffolding;
using Unity;

namespace LorraLia.CsScriptAuras.Overlays.CsharpOverlay;

[BlazorView(DataContextType = typeof(CsharpAuraOverlay))]
public partial class CsharpAuraOverlayComponent : BlazorReactiveComponent
{
    /// <summary>
    /// Only calls the base; this component adds no setup of its own.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    /// <summary>
    /// The overlay's editor (CsharpAuraOverlayEditor), shown through the editor's view.
    /// </summary>
    [Inject]
    public CsharpAuraOverlayEditor Editor { get; init; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // The as-cast yields null when the data context is not an ICsharpAuraOverlay, which leaves
        // the editor without a source; it runs on each parameter change, so the editor tracks the
        // current overlay.
        Editor.Source = DataContext as ICsharpAuraOverlay;
    }

    public override async ValueTask DisposeAsync()
    {
        Editor.Dispose();
        await base.DisposeAsync();
    }
}
