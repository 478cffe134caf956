/*
 * Renders any component type named by the model, passing each entry of its parameter dictionary as
 * a component parameter. The result sits inside a content wrapper styled to fill its positioned
 * parent.
 */
using System;
using System.Threading.Tasks;
using LorraLia.Shared.ScreenOverlay;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Blazor.Rendering;

namespace LorraLia.Blazor.Controls.ScreenOverlay;

public class OnScreenRazorComponent : BlazorReactiveComponent<IOnScreenRazor>
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent(0, typeof(BlazorContentWrapper));
        __builder.AddComponentParameter(1, nameof(BlazorContentWrapper.RenderFragment), (RenderFragment)buildTree);
        __builder.AddAttribute(3, "style", "width: 100%; height: 100%; position: absolute; left: 0px; right: 0px; bottom: 0px; top: 0px;");
        __builder.CloseComponent();

        // ComponentType and ComponentParameters are read again on each render, so a re-render
        // reflects the model's current values.
        void buildTree(RenderTreeBuilder tree)
        {
            tree.OpenComponent(0, Model.ComponentType);

            // Each dictionary key is used as a parameter name, so keys must match parameters the
            // target component declares.
            foreach (var item in Model.ComponentParameters)
            {
                tree.AddComponentParameter(1, item.Key, item.Value);
            }

            tree.CloseComponent();
        }
    }

    protected override async Task OnAfterFirstRenderAsync()
    {
        await base.OnAfterFirstRenderAsync();
    }
}
