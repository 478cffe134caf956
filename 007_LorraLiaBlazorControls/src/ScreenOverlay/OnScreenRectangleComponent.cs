/*
 * Renders a rectangle as a div whose inline style gives it position and size from the model. X
 * maps to left and Y to bottom, so Y counts upward from the bottom edge.
 */
using System.Threading.Tasks;
using LorraLia.Shared.ScreenOverlay;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;

namespace LorraLia.Blazor.Controls.ScreenOverlay;

public class OnScreenRectangleComponent : BlazorReactiveComponent<IOnScreenRectangle>
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "off-screen-canvas-rectangle");
        // The model is read once into a local, so all four properties come from the same instance.
        var model = Model;
        __builder.SetUpdatesAttributeName("style");
        __builder.OpenComponent(2, typeof(AttributeSplatBase));
        // A null coordinate passes null for that property. For example, Location (12, 30) with
        // Size (64, null) gives left 12px, bottom 30px, width 64px.
        __builder.AddAttribute(3, nameof(AttributeSplatBase.Style), (object)new AttributeSplatStyleBuilder()
            .WithProperty("left", model.Location.X == null ? null : $"{model.Location.X}px;")
            .WithProperty("bottom", model.Location.Y == null ? null : $"{model.Location.Y}px;")
            .WithProperty("width", model.Size.X == null ? null : $"{model.Size.X}px;")
            .WithProperty("height", model.Size.Y == null ? null : $"{model.Size.Y}px;")
            .Build());
        __builder.CloseComponent();
        __builder.CloseElement();
    }

    protected override async Task OnAfterFirstRenderAsync()
    {
        await base.OnAfterFirstRenderAsync();
    }
}
