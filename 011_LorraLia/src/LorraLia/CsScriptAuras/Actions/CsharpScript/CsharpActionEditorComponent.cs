/*
 * Blazor view for the C# script action editor; it injects shared services and JavaScript helpers
 * and gives each instance its own event panel id.
 */
using LorraLia.Shared;
using JetBrains.Annotations;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Scaffolding;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

[BlazorView(DataContextType = typeof(CsharpScriptActionEditor))]
public partial class CsharpActionEditorComponent : BlazorReactiveComponent
{
    [Inject]
    public IEyeSharedServices SharedServices { get; init; }

    [Inject]
    public IJsPoeBlazorUtils JsUtils { get; init; }

    /// <summary>
    /// A new GUID in "N" format (32 hex digits, no dashes) keeps the id unique when several editors
    /// are on one page.
    /// </summary>
    public string EventPanelId { get; } = $"EventPanel-{Guid.NewGuid():N}";
}
