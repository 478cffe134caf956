/*
 * Renders a 400×400 canvas inside an osd_region_selector div and exposes two JS-invokable
 * callbacks. These turn a selected region or point from page coordinates into screen coordinates.
 * Each callback scales by a DPI factor and adds the window's Bounds offset. It then raises the
 * window handle's RegionSelected or PointSelected event through the window's Invoke. The injected
 * keyboard and DOM listeners are not used in this file.
 */
using System;
using System.Drawing;
using System.Numerics;
using System.Text.Json;
using System.Threading.Tasks;
using AntDesign.JsInterop;
using LorraLia.Blazor.Constants;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using TordaLor.Blazor;
using TordaLor.Blazor.Scaffolding;
using TordaLor.Blazor.Wpf;
using TordaLor.Native;

namespace LorraLia.Blazor.Controls.Osd;

public class OsdRegionSelectorPreview : BlazorReactiveComponent
{
    [Inject]
    public IBlazorWindowController BlazorWindowController { get; init; }
    
    [Inject]
    public IKeyboardEventsSource KeyboardEventsSource { get; init; }
    
    [Inject]
    public IDomEventListener DomEventListener { get; init; }

    public ElementReference CanvasRef { get; private set; }
    
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
    }

    protected override Task OnAfterFirstRenderAsync()
    {
        return base.OnAfterFirstRenderAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "osd_region_selector");
        __builder.OpenElement(2, "canvas");
        __builder.AddAttribute(4, "width", "400");
        __builder.AddAttribute(5, "height", "400");
        // The canvas reference is captured so script code can be pointed at this element.
        __builder.AddElementReferenceCapture(3, updatedElementRef => { CanvasRef = updatedElementRef; });
        __builder.CloseElement();
        __builder.CloseElement();
    }
    
    /// <summary>
    /// Called from JavaScript with the region as JSON. For example, X=10 with DpiScale 1.5 and
    /// Bounds.X 100 gives 10*1.5+100 = 115, and a width of 200 becomes 300.
    /// </summary>
    [JSInvokable]
    public void OnRegionSelected(JsonElement regionData)
    {
        // ToObject deserializes the JSON into a RectangleF, so the field names must match
        // RectangleF's properties.
        var roi = regionData.ToObject<RectangleF>();
        var thrDpi = BlazorWindowController.BlazorWindow.DpiScale;
        // The event is raised through the window's Invoke rather than called directly, with this
        // component as the sender.
        BlazorWindowController.BlazorWindow.Window.Invoke(
            (Action<object, RectangleF>) BlazorWindowController.BlazorWindow.Handle.RaiseRegionSelected,
            this, 
            new RectangleF(
                new PointF(
                    roi.X * thrDpi + BlazorWindowController.BlazorWindow.Bounds.X,
                    roi.Y * thrDpi + BlazorWindowController.BlazorWindow.Bounds.Y),
                new SizeF(                    
                    roi.Width * thrDpi,
                    roi.Height * thrDpi)));
    }
    
    /// <summary>
    /// Takes a single point as JSON, parsed into a Vector2.
    /// </summary>
    [JSInvokable]
    public void OnPointSelected(JsonElement regionData)
    {
        var roi = regionData.ToObject<Vector2>();
        // Monitor DPI divided by 96 gives the scale factor, for example 144/96 = 1.5. The window
        // offset is added here, as for regions. The null-forgiving Value throws if no DPI is
        // returned.
        var captureDpi = DpiHelper.CurrentMonitorDpi(BlazorWindowController.BlazorWindow.Handle.InnerHandle)!.Value.X / 96f;
        BlazorWindowController.BlazorWindow.Window.Invoke(
            (Action<object, PointF>) BlazorWindowController.BlazorWindow.Handle.RaisePointSelected,
            this, 
            new PointF(
                roi.X * captureDpi + BlazorWindowController.BlazorWindow.Bounds.X,
                roi.Y * captureDpi + BlazorWindowController.BlazorWindow.Bounds.Y));
    }
}
