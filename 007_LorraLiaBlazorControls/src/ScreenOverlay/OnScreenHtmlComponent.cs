/*
 * Renders the model's BlazorHtml as raw markup inside a content wrapper, styled to fill its
 * positioned parent completely.
 */
using System.Threading.Tasks;
using LorraLia.Shared.ScreenOverlay;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor.Rendering;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls.ScreenOverlay;

public class OnScreenHtmlComponent : BlazorReactiveComponent<IOnScreenHtml>
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent(0, typeof(BlazorContentWrapper));
        // AddMarkupContent inserts the string as HTML without escaping. The model's HTML is read
        // again on each render.
        __builder.AddComponentParameter(1, "RenderFragment", (RenderFragment)(_ => _.AddMarkupContent(2, Model.BlazorHtml)));
        __builder.AddAttribute(3, "style", "width: 100%; height: 100%; position: absolute; left: 0px; right: 0px; bottom: 0px; top: 0px;");
        __builder.CloseComponent();
    }

    /// <summary>
    /// Only calls the base method.
    /// </summary>
    protected override async Task OnAfterFirstRenderAsync()
    {
        await base.OnAfterFirstRenderAsync();
    }
}
