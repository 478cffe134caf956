/*
 * Blazor component that exposes an event panel id and two injected services, and leaves all
 * rendering to its reactive base class.
 */
using System.Windows;
using LorraLia.Shared;
using LorraLia.Shared.Extensions;
using LorraLia.Shared.Services;
using LorraLia.Shared.State;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor;
using TordaLor.Blazor;
using TordaLor.Blazor.Services;
using TordaLor.Logging;

namespace LorraLia.CsScriptAuras.Overlays.CsharpOverlay
{
    public class CsharpAuraOverlayEditorComponent : BlazorReactiveComponent
    {
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            base.BuildRenderTree(__builder);
        }

        /// <summary>
        /// Recomputed on every read by passing this component to the GeneratePanelId extension.
        /// </summary>
        public string EventPanelId => "".GeneratePanelId(this);

        /// <summary>
        /// Blazor fills this after construction, so it cannot be used inside the constructor.
        /// </summary>
        [Inject]
        public IEyeSharedServices SharedServices { get; init; }

        [Inject]
        public IJsPoeBlazorUtils JsUtils { get; init; }

        public string ToBootstrapClass(FluentLogLevel logLevel)
        {
            return "";
        }
    }
}
