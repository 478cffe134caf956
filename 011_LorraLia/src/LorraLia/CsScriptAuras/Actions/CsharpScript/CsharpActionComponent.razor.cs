/*
 * Blazor component whose view is bound to a CsharpScriptActionEditor data context, and which
 * exposes the action event panel id and two injected services.
 */
using LorraLia.DefaultAuras;
using LorraLia.Shared;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.CsScriptAuras.Actions.CsharpScript;

[BlazorView(DataContextType = typeof(CsharpScriptActionEditor))]
public class CsharpActionComponent : BlazorReactiveComponent
{
    /// <summary>
    /// Reads ActionEventDispatcher.EventPanelId on every access instead of caching it.
    /// </summary>
    public string EventPanelId => ActionEventDispatcher.EventPanelId;

    [Inject]
    public IEyeSharedServices SharedServices { get; init; }
    
    [Inject]
    public IJsPoeBlazorUtils JsUtils { get; init; }
}
