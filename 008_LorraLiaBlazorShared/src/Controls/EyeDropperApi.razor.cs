/*
 * Returns a color string picked through the SelectColor function of a JavaScript module.
 */
using Microsoft.JSInterop;

namespace LorraLia.Blazor.Shared.Controls;

public partial class EyeDropperApi : TordaLor.Blazor.BlazorReactiveComponent
{

    public Task<string> PickColor()
    {
        return eyeDropperModule!.InvokeAsync<string>(
            "SelectColor").AsTask();
    }


}
