/*
 * Trigger counterpart of the action component: its view is bound to a CsharpScriptTriggerEditor,
 * and it exposes the trigger event panel id plus two injected services.
 */
using LorraLia.DefaultAuras;
using LorraLia.Shared;
using Microsoft.AspNetCore.Components;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;

namespace LorraLia.CsScriptAuras.Triggers.CsharpScript;

[BlazorView(DataContextType = typeof(CsharpScriptTriggerEditor))]
public class CsharpTriggerComponent : BlazorReactiveComponent
{
    public string EventPanelId => TriggerEventDispatcher.EventPanelId;

    /// <summary>
    /// Blazor's injector fills these after construction, so they are unset inside the constructor.
    /// </summary>
    [Inject]
    public IEyeSharedServices SharedServices { get; init; }
    
    [Inject]
    public IJsPoeBlazorUtils JsUtils { get; init; }
}
