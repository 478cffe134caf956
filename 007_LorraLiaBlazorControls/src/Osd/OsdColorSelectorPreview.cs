/*
 * Sets up a colour picker preview. At construction it captures the mouse position once. At
 * initialization it registers two GUID-named image files, a screenshot and a preview, with the
 * in-memory file provider, and keeps the paths returned as public paths. After the first render it
 * starts ScheduleDrawingImage without awaiting it. The markup is a 500×500 pixelated img showing
 * PreviewPath, plus a canvas of the same size whose element reference is kept in CanvasRef.
 */
using System;
using System.Drawing;
using System.IO;
using System.Numerics;
using System.Threading.Tasks;
using LorraLia.Blazor.Constants;
using LorraLia.Blazor.Controls.Scaffolding;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using TordaLor.Blazor;
using TordaLor.Blazor.Scaffolding;
using TordaLor.Blazor.Wpf;
using TordaLor.Native;
using TordaLor.Scaffolding;
using TordaLor.Services;
using TordaLor.UI;

namespace LorraLia.Blazor.Controls.Osd;

public partial class OsdColorSelectorPreview : BlazorReactiveComponent
{
    [Inject]
    public IBlazorWindowAccessor BlazorWindowAccessor { get; init; }
    
    public ElementReference CanvasRef { get; private set; }

    /// <summary>
    /// Read once when the component is constructed; later mouse moves do not change it.
    /// </summary>
    public Point CursorPosition { get; } = User32.GetMouseCursorPosition();
    /// <summary>
    /// Both components are set to 64.
    /// </summary>
    public Vector2 CursorOffset { get; } = new(64);
    
    public string ScreenshotPath { get; private set; }
    public string PreviewPath { get; private set; }
    public InMemoryFileProvider InMemoryFileProvider { get; } = InMemoryFileProvider.Default;

    public System.Drawing.Color SelectedColor { get; private set; } = System.Drawing.Color.White;
    public Bitmap PreviewImage { get; private set; }
    
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        
        // A fresh GUID per instance keeps each window's screenshot and preview file names
        // distinct.
        var id = Guid.NewGuid().ToString();
        var sourceScreenshotPath = PathResolver.MapPath($"{id}.png");
        var previewPath = PathResolver.MapPath($"{id}_preview.png");
        // The factory opens the mapped disk file only when the stream is requested. FileMode.Open
        // throws if the file does not exist at that moment.
        ScreenshotPath = InMemoryFileProvider.PutFile($"{id}.png", sourceScreenshotPath, ms => new FileStream(sourceScreenshotPath, FileMode.Open));
        PreviewPath = InMemoryFileProvider.PutFile($"{id}_preview.png", previewPath, ms => new FileStream(previewPath, FileMode.Open));
    }

    protected override Task OnAfterFirstRenderAsync()
    {
        // The task is discarded, so rendering goes on at once, and any exception from drawing is
        // not observed here.
        _ = ScheduleDrawingImage();
        
        return base.OnAfterFirstRenderAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "img");
        __builder.AddAttribute(1, "width", "500");
        __builder.AddAttribute(2, "height", "500");
        __builder.AddAttribute(3, "style", "image-rendering: pixelated; top: 100px; left: 100px; position: relative;");
        __builder.AddAttribute(4, "src", PreviewPath);
        __builder.CloseElement();
        
        // Browsers show the inner text only when they cannot render a canvas.
        __builder.OpenElement(6, "canvas");
        __builder.AddAttribute(7, "width", "500");
        __builder.AddAttribute(8, "height", "500");
        __builder.AddAttribute(9, "style", "image-rendering: pixelated; top: 100px; left: 100px; position: relative;");
        __builder.AddContent(10, "This is my canvas text :)");
        // The reference is set by the renderer once the element exists, so it is usable only after
        // the first render.
        __builder.AddElementReferenceCapture(11, updatedElementRef => { CanvasRef = updatedElementRef; });
        __builder.CloseElement();
    }
}
