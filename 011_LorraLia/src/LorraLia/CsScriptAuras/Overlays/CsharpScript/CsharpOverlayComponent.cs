/*
 * Blazor view for the C# overlay editor; it injects shared services and JavaScript helpers and
 * gives each instance its own event panel id.
 */
using LorraLia.CsScriptAuras.Actions.CsharpScript;
using LorraLia.CsScriptAuras.Overlays.CsharpOverlay;
using LorraLia.Shared;
using JetBrains.Annotations;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Overlays.CsharpScript;

[BlazorView(DataContextType = typeof(CsharpAuraOverlayEditor))]
public partial class CsharpOverlayComponent : BlazorReactiveComponent
{
    [Inject]
    public IEyeSharedServices SharedServices { get; init; }

    [Inject]
    public IJsPoeBlazorUtils JsUtils { get; init; }

    /// <summary>
    /// A new GUID in "N" format (32 hex digits, no dashes) keeps ids apart when several editors are
    /// on one page.
    /// </summary>
    public string EventPanelId { get; } = $"EventPanel-{Guid.NewGuid():N}";
}
