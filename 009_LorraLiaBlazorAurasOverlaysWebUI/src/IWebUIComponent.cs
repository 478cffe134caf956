/*
 * Describes a web UI component: init-only context and scripting APIs, a settable refresh timeout
 * and overlay, and a read-only JavaScript runtime.
 */
using System;
using System.ComponentModel;
using LorraLia.Scripting.Api;
using LorraLia.Shared.Model;
using Microsoft.JSInterop;
using TordaLor.Scaffolding;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    public interface IWebUIComponent : IDisposableReactiveObject
    {
        TimeSpan RefreshTimeout { get; set; }
        
        /// <summary>
        /// Bindable(false) hides Context from binding tools that read that attribute.
        /// </summary>
        [Bindable(false)]
        IEyeContext Context { get; init; }
        
        IAuraTreeScriptingApi AuraTree { get; init; }
        
        IVariablesScriptingApi Variables { get; init; }

        IJSRuntime JsRuntime { get; }
        
        IWebUIAuraOverlay DataContext { get; set; }
    }
}
