/*
 * Blazor view for the C# script trigger editor; it injects shared services and JavaScript helpers
 * and gives each instance its own event panel id.
 */
using LorraLia.Shared;
using JetBrains.Annotations;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

[BlazorView(DataContextType = typeof(CsharpScriptTriggerEditor))]
public partial class CsharpTriggerEditorComponent : BlazorReactiveComponent
{
    [Inject]
    public IEyeSharedServices SharedServices { get; init; }

    [Inject]
    public IJsPoeBlazorUtils JsUtils { get; init; }

    /// <summary>
    /// A new GUID in "N" format (32 hex digits, no dashes) keeps ids unique across editor
    /// instances.
    /// </summary>
    public string EventPanelId { get; } = $"EventPanel-{Guid.NewGuid():N}";
}
