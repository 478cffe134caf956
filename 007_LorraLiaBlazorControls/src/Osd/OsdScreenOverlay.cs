/*
 * Builds its own on-screen canvas model and renders it through OnScreenCanvasComponent. It adds
 * one 64×64 HTML object at (12, 12) and ties canvas visibility to the window's preview mode. It
 * closes the window once click-through has run, unless the window is in preview mode. After the
 * first render it asks script to report resizes, and each report updates the model's size and
 * CanvasScale.
 */
using System;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using TordaLor.Blazor;
using LorraLia.Blazor.Controls.ScreenOverlay;
using LorraLia.Shared.ScreenOverlay;
using TordaLor.Blazor.Wpf;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using TordaLor.Scaffolding;

namespace LorraLia.Blazor.Controls.Osd;

public class OsdScreenOverlay : BlazorReactiveComponent
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent(0, typeof(OnScreenCanvasComponent));
        __builder.AddComponentParameter(1, "Model", Model);
        __builder.CloseComponent();
    }

    protected override Task OnInitializedAsync()
    {
        // The model is replaced with a new canvas, so any Model assigned before initialization is
        // dropped.
        var model = new OnScreenCanvas();
        Model = model;
        
        var html = model.AddHtmlObject();
        html.Height = 64;
        html.Width = 64;
        html.Location = new Vector2<double?>(12, 12);
        html.BlazorHtml = "<div style=\"width: 64px; height: 64px; background-color: blue;\">hello world</div>";

        // A null IsPreviewMode counts as false, which hides the canvas.
        this
            .WhenAnyValue(x => x.BlazorWindow.IsPreviewMode)
            .Subscribe(x => model.IsVisible = x.GetValueOrDefault())
            .AddTo(Anchors);
        
        // The executor watches the model. When IsClickThroughExecuted turns true outside preview
        // mode, the window closes.
        var overlayResultListener = new OsdClickThroughExecutor(model);
        overlayResultListener.WhenAnyValue(x => x.IsClickThroughExecuted)
            .SubscribeAsync(async x =>
            {
                if (!x || BlazorWindow.IsPreviewMode.GetValueOrDefault())
                {
                    return;
                }

                await BlazorWindow.CloseAsync();
            })
            .AddTo(Anchors);

        return Task.CompletedTask;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        
        var model = Model;
        if (firstRender)
        {
            // The window handle, as an int, and a .NET reference to a ResizeMonitor go to the
            // script function bindResize. Script can then call back with width, height and dpi.
            JsRuntime.InvokeVoidAsync(
                    "bindResize",
                    BlazorWindow.Handle.InnerHandle.ToInt32(),
                    DotNetObjectReference.Create(new ResizeMonitor(
                        (width, height, dpi) =>
                        {
                            // The callback writes into the model captured before the call, not
                            // into whatever Model holds later.
                            model.Height = height;
                            model.Width = width;
                            model.CanvasScale = dpi;
                        })))
                .AsTask()
                .ToObservable();
        }
    }
}
