/*
 * Exposes a label and an ImageSharp colour for a colour-picking component, with a matching
 * callback that carries a changed colour back to the parent.
 */
using SixLabors.ImageSharp;
using Color = SixLabors.ImageSharp.Color;

namespace LorraLia.Blazor.Controls.Overlays;

public class SharpColorEditor : Microsoft.AspNetCore.Components.ComponentBase
{
    [Microsoft.AspNetCore.Components.Parameter]
    public string Label { get; set; }
    
    [Microsoft.AspNetCore.Components.Parameter]
    public Color Color { get; set; }
    
    [Microsoft.AspNetCore.Components.Parameter]
    public Microsoft.AspNetCore.Components.EventCallback<Color> ColorChanged { get; set; }
}
