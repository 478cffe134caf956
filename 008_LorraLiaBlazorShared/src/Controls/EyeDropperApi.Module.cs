using System.Threading.Tasks;
using Microsoft.JSInterop;

namespace LorraLia.Blazor.Shared.Controls;

public partial class EyeDropperApi
{
    private IJSObjectReference eyeDropperModule;

    /// <summary>
    /// Loads the component's script module (EyeDropperApi.razor.js beside the component) once the
    /// component is on the page.
    /// </summary>
    protected override async Task OnAfterFirstRenderAsync()
    {
        eyeDropperModule = await JsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/LorraLia.Blazor.Shared/Controls/EyeDropperApi.razor.js");
        await base.OnAfterFirstRenderAsync();
    }

    public override async ValueTask DisposeAsync()
    {
        if (eyeDropperModule != null)
        {
            await eyeDropperModule.DisposeAsync();
        }

        await base.DisposeAsync();
    }
}
