/*
 * Blazor component parameters for editing an ImageSharp color shown under a text label.
 */
using Microsoft.AspNetCore.Components;
using SixLabors.ImageSharp;
using Color = SixLabors.ImageSharp.Color;

namespace LorraLia.DefaultAuras.Overlays
{
    public partial class SharpColorEditor : ComponentBase
    {
        [Parameter]
        public string Label { get; set; }
        
        [Parameter]
        public Color Color { get; set; }
        
        [Parameter] 
        public EventCallback<Color> ColorChanged { get; set; }
    }
}
