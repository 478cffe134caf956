/*
 * Renders the counter view as one static Counter heading; its MainCounterViewModel is not read
 * while rendering.
 */
#pragma warning disable 1591

namespace LorraLia.Blazor.Controls
{
    public class MainCounterView : TordaLor.Blazor.BlazorReactiveComponent<MainCounterViewModel>
    {
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.AddMarkupContent(0, "<h1>Counter</h1>");
        }
    }
}
#pragma warning restore 1591
