/*
 * Renders a content wrapper with minimum width and height of 100, holding an ImageRegion. The
 * ImageRegion shows the fixed file "files/PreviewImage.png", capped at 150×150.
 */
using System.Drawing;
using System.Numerics;
using System.Text.Json;
using LorraLia.Blazor.Constants;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using TordaLor.Blazor;
using TordaLor.Blazor.Scaffolding;
using TordaLor.Blazor.Wpf;
using TordaLor.Native;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.Osd;

public class OsdWindowSelectorPreview : BlazorReactiveComponent
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent(0, typeof(BlazorContentWrapper));
        __builder.AddComponentParameter(0, nameof(BlazorContentWrapper.IsMinWidth100), true);
        __builder.AddComponentParameter(1, nameof(BlazorContentWrapper.IsMinHeight100), true);
        // The child content is passed as a RenderFragment parameter, so the wrapper decides where
        // ImageRegion is placed.
        __builder.AddComponentParameter(0, nameof(BlazorContentWrapper.RenderFragment), (RenderFragment)((__builder2) =>
        {
            {
                __builder2.OpenComponent(1, typeof(ImageRegion));
                __builder2.AddComponentParameter(2, "PreviewPath", "files/PreviewImage.png");
                // The SizeF caps the region's resolution at 150 by 150.
                __builder2.AddComponentParameter(3, "MaximumResolution", new SizeF(150f, 150f));
                __builder2.CloseComponent();
            }
        }));
        __builder.CloseComponent();
    }
}
