/*
 * Base class for web UI components typed on IWebUIAuraOverlay; Unity fills the context and
 * scripting APIs through property injection when it builds the component, and disposal releases
 * the inherited anchors.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using LorraLia.Scripting.Api;
using LorraLia.Shared.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using TordaLor.Bindings;
using TordaLor.Logging;
using TordaLor.Scaffolding;
using PropertyBinder;
using Unity;

namespace LorraLia.BlazorAuras.Overlays.WebUI
{
    public abstract class WebUIComponent : TordaLor.Blazor.BlazorReactiveComponent<IWebUIAuraOverlay>, IWebUIComponent
    {
        public TimeSpan RefreshTimeout { get; set; }

        [Dependency]
        public IEyeContext Context { get; init; }

        [Dependency]
        public IAuraTreeScriptingApi AuraTree { get; init; }

        [Dependency]
        public IVariablesScriptingApi Variables { get; init; }

        IJSRuntime IWebUIComponent.JsRuntime => JsRuntime;

        /// <summary>
        /// Explicit auto-property with its own storage, so setting it through the interface changes
        /// nothing else in this class.
        /// </summary>
        IWebUIAuraOverlay IWebUIComponent.DataContext { get; set; }

        public void Dispose()
        {
            Anchors.Dispose();
        }
    }
}
