/*
 * Blazor component receiving an overlay and a properties editor, both typed to the same TOverlay
 * reference type implementing IAuraOverlay.
 */
using Microsoft.AspNetCore.Components;
using LorraLia.Shared.Overlays;

namespace LorraLia.DefaultAuras.Overlays
{
    public partial class AuraOverlayCommonEditor<TOverlay> : ComponentBase where TOverlay : class, IAuraOverlay
    {
        /// <summary>
        /// Razor tooling warns when a parent component omits this parameter.
        /// </summary>
        [Parameter]
        [EditorRequired]
        public TOverlay Source { get; set; }
        
        [Parameter]
        [EditorRequired]
        public LorraLia.Controls.Overlay.ViewModels.IOverlayPropertiesEditor<TOverlay> Editor { get; set; }
    }
}
